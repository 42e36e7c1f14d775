/*
 * Two data-only classes with no methods. CcOutsider holds an id, name, location id, progress
 * flags, the code given and a list of CcOutsiderCode entries. Each CcOutsiderCode pairs a code
 * string with joker and point counts, all starting null or zero.
 */
using System.Collections.Generic;

namespace RentaTia
{
    public class CcOutsider
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<CcOutsiderCode> Codes { get; set; }
        public bool Done { get; set; }
        public bool Sent { get; set; }
        public string CodeGiven { get; set; }
        public bool PhotoMade { get; set; }
        public bool Visible { get; set; }
        public string LocationId { get; set; }
    }
    public class CcOutsiderCode
    {
        public int NrJokers { get; set; }
        public int NrPoints { get; set; }
        public string Code { get; set; }
    }
}
