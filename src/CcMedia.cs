/*
 * Data-only pair of strings, MediaUrl and File, both null until set.
 */
namespace RentaTia
{
    public class CcMedia
    {
        public string MediaUrl { get; set; }
        public string File { get; set; }
    }
}
