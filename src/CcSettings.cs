/*
 * Data-only settings record whose one piece of logic is NowTime, a local clock shifted by
 * TimeDiff. The other members are plain auto-properties for game identity, timing, media, display
 * and sound options. The image lists come in pairs by name, such as PhotoEnhanceImages and
 * PhotoEnhanceImagesFiles, and nothing in this class keeps the two lists of a pair the same
 * length.
 */
using System;
using System.Collections.Generic;

namespace RentaTia
{
    public class CcSettings
    {
        public int GameId { get; set; }
        public string GameName { get; set; }
        public string GameType { get; set; }
        public int ExtraPhotos { get; set; }
        public int SyncPhotos { get; set; }
        public DateTime EndTime { get; set; }
        public string NickName { get; set; }
        public string ChosenName { get; set; }
        public string ChosenIcon { get; set; }
        public int ChosenIconResource { get; set; }
        public bool MediaDownloaded { get; set; }
        public string DownloadReport { get; set; }
        public bool MapVisible { get; set; }
        public bool FixedOrder { get; set; }
        public bool UsesGps { get; set; }
        public string Languages { get; set; }
        public double ActionRadius { get; set; }
        public string ManualHtml { get; set; }
        public string GenState { get; set; }
        public int NrJokers { get; set; }
        public int Duration { get; set; }
        public DateTime LastMessageDate { get; set; }
        public bool GameEnded { get; set; }
        public int TimeBetweenUpdates { get; set; }
        public int TimeBetweenLocationUpdates { get; set; }
        public int Score { get; set; }
        public List<string> PhotoEnhanceImages { get; set; }
        public List<string> PhotoEnhanceImagesFiles { get; set; }
        public List<string> PhotoEnhanceTextImages { get; set; }
        public List<string> PhotoEnhanceTextImagesFiles { get; set; }
        public string BackgroundImage { get; set; }
        public string BackgroundImageFile { get; set; }
        public string BackgroundHeaderImage { get; set; }
        public string BackgroundHeaderImageFile { get; set; }
        public bool ShowFeedback { get; set; }
        public bool OnlineMedia { get; set; }
        public bool FromCode { get; set; }
        public List<string> PlayerIcons { get; set; }
        /// <summary>
        /// Defaults to TimeSpan.Zero, in which case NowTime equals the plain local clock.
        /// </summary>
        public TimeSpan TimeDiff { get; set; }
        public string OutsiderPhotoDesc { get; set; }
        public string OutsiderCodeDesc { get; set; }
        public bool HideOutsiderButton { get; set; }
        public bool InRangeSoundEnabled { get; set; }
        public bool QuestionFeedbackSoundEnabled { get; set; }

        /// <summary>
        /// Computed afresh on every read, so two reads can differ. It has no setter, so callers can
        /// shift it only through TimeDiff.
        /// </summary>
        public DateTime NowTime
        {
            get 
            {
                try
                {
                    // Example: a local time of 12:00:00 with a TimeDiff of +90 seconds returns
                    // 12:01:30; a negative TimeDiff moves the result back instead.
                    return DateTime.Now + TimeDiff;
                }
                catch 
                {
                }
                // Reached when the addition throws, such as when a very large TimeDiff pushes the
                // sum outside the DateTime range; the uncorrected local time is then returned.
                return DateTime.Now;
            }
           
        }

    }
}
