/*
 * Data-only record pairing a DateTime and an integer Id with a Played flag.
 */
using System;

namespace RentaTia
{
    public class CcChatSound
    {
        public DateTime Time { get; set; }
        public int Id { get; set; }
        public bool Played { get; set; }
    }
}
