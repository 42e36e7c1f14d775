/*
 * Location kinds as an enum and as int constants, plus int codes for when a question is shown.
 */
using Newtonsoft.Json;

namespace RentaTia
{
	public enum CcLocationKind {Normal, Bonus};
	public static class LocationKind { public const int NoMark = 0, Normal = 0, Bonus = 1, Outsider = 2; }
	public static class ShowQuestion { public const int Alltid = 0, LastQRight = 1, LastQFalse = 2; }
}
