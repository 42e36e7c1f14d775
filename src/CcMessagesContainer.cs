/*
 * Data-only container grouping message, location and location-status lists with times, own score,
 * game status, update interval, an outsider flag and an icon string.
 */
using System;
using System.Collections.Generic;

namespace RentaTia
{
    public class CcMessagesContainer
    {
        /// <summary>
        /// All three lists start as null, so readers must handle a container whose lists were never
        /// filled.
        /// </summary>
        public List<CcMessage> Messages { get; set; }
        public List<CcLocation> ExtraLocations { get; set; }
        public List<CcLocationStatus> LocationStatuses { get; set; }
        public DateTime EndTime { get; set; }
        public DateTime NowTime { get; set; }
        public int OwnScore { get; set; }
        public int GameStatus { get; set; }
        public int TimeBetweenUpdates { get; set; }
        public bool IsOutsider { get; set; }
        public string OwnIcon { get; set; }
    }
}
