/*
 * Data-only message record with an Id, title, text, type, two DateTime values, a device string and
 * two flags; unset DateTime fields hold DateTime.MinValue.
 */
using System;

namespace RentaTia
{
    public class CcMessage
    {
        public int Id { get; set; }
        public string MessageText { get; set; }
        public string MessageTitle { get; set; }
        public string MessageType { get; set; }
        public bool Persist { get; set; }
        public DateTime Timestamp { get; set; }
        public DateTime TimeToShow { get; set; }
        public string DeviceIdentification { get; set; }
        public bool IsHtml { get; set; }
    }
}
