/*
 * Expedition event ids as bytes; each End value is its event plus 16, e.g. Battle1 1 gives
 * Battle1End 17 and Material 12 gives MaterialEnd 28, while Start aliases Battle1 and
 * CompleteStart aliases Boundary.
 */
namespace Rs2.Protocol
{
	public enum ExpeditionEventType : byte
	{
		Invalid = 0,
		Battle1 = 1,
		Battle2 = 2,
		Battle3 = 3,
		Prefix = 4,
		Supporter = 5,
		Goldbox1 = 6,
		Goldbox2 = 7,
		Goldbox3 = 8,
		Temple1 = 9,
		Temple2 = 10,
		Essence = 11,
		Material = 12,
		Unknown = 15,
		Boundary = 16,

		Battle1End = 17,
		Battle2End = 18,
		Battle3End = 19,
		PrefixEnd = 20,
		SupporterEnd = 21,
		Goldbox1End = 22,
		Goldbox2End = 23,
		Goldbox3End = 24,
		Temple1End = 25,
		Temple2End = 26,
		EssenceEnd = 27,
		MaterialEnd = 28,

		Start = 1,
		CompleteStart = 16,
		CompleteBoundary = 28,
	}
}
