/*
 * Data-only answer record with text, an integer Id and a Correct flag.
 */
namespace RentaTia
{
    public class CcAnswer
    {
        public string Answer { get; set; }
        public int Id { get; set; }
        public bool Correct { get; set; }
    }
}
