/*
 * Data-only record with a string Id, a Visible flag and double Lat and Lon values.
 */
namespace RentaTia
{
    public class CcLocationStatus
    {
        public string Id { get; set; }
        public bool Visible {get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
    }
}
