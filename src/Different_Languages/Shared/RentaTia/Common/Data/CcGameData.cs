using Newtonsoft.Json;

namespace RentaTia
{
	public enum CcLocationKind {Normal, Bonus};
}
