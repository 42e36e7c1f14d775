/*
 * Holds one location's data as settable properties, with no behaviour of its own apart from the
 * two text properties at the end. Those properties never return null: on first read, or after
 * being set to null, their getters store an empty string through the setter and return it.
 */
using System;
using System.Collections.Generic;
using Java.Lang;

namespace RentaTia
{
    public class CcLocation
    {
        public bool IsSeparator { get; set; }
        public string Id { get; set; }
        public string IdAlt { get; set; }
        public string Name { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public bool Gps { get; set; }
        public int Order { get; set; }
        public string Type { get; set; }
        public string Color { get; set; }
        public string QrCode { get; set; }
        public bool QrCodeScanned { get; set; }
        public bool QrJokers { get; set; }
        public int AvailableTime { get; set; }
        public bool Visible { get; set; }
        public string LocsVisible { get; set; }
        public string Icon { get; set; }
        public string IconFile { get; set; }
        public bool IconChanged { get; set; }
        public int LocationKind { get; set; }
        /// <summary>
        /// Nullable, so null can mark a start time that was never set, whereas the non-nullable
        /// TimeEnd reads as DateTime.MinValue until assigned.
        /// </summary>
        public DateTime? TimeStarted { get; set; }
        public DateTime TimeEnd { get; set; }
        public bool JokerUsed { get; set; }
        public bool Visited { get; set; }
        private bool visited;
        public bool Done { get; set; }
        public bool LastQuestionRight { get; set; }
        public bool IsConditional { get; set; }
        public bool InRangeSounded { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until a caller assigns a list.
        /// </summary>
        public List<CcAction> Actions { get; set; }

        public bool CurrentLocation { get; set; }

        private string activeText;
        public string ActiveText 
        {
            get 
            {
                // Writing through the setter persists the empty string, so later reads skip this
                // branch until null is assigned again.
                if (activeText == null)
                {
                    ActiveText = "";
                }
                return activeText;
            }
            set 
            {
                activeText = value;
            }
        }

        private string distanceText;
        public string DistanceText
        {
            get
            {
                // Same rule as ActiveText: a null backing field becomes an empty string on the
                // next read.
                if (distanceText == null)
                {
                    DistanceText = "";
                }
                return distanceText;
            }
            set
            {
                distanceText = value;
            }
        }
    }
}
