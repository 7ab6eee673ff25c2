/*
 * Holds gold and point rewards for the two avatars of a PvP match; it is filled from an input
 * stream and queried per avatar id.
 */
using System.Runtime.CompilerServices;

namespace Rs2.Multi
{
  public class PvpReward : sne.IStreamable
  {
    private ulong avatarId1;
    private ulong avatarId2;
    private uint gold1;
    private uint gold2;
    private uint point1;
    private uint point2;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool isRewarded()
    {
      // True when any of the four amounts is non-zero, whichever avatar it belongs to.
      return this.gold2 > 0U || this.gold1 > 0U || (this.point1 > 0U || this.point2 != 0U);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public uint getGold(ulong avatarId)
    {
      // An id matching neither avatar yields zero; if both stored ids are equal, the first
      // avatar's values win.
      if ((long) avatarId == (long) this.avatarId1)
        return this.gold1;
      if ((long) avatarId == (long) this.avatarId2)
        return this.gold2;
      return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public uint getPoint(ulong avatarId)
    {
      if ((long) avatarId == (long) this.avatarId1)
        return this.point1;
      if ((long) avatarId == (long) this.avatarId2)
        return this.point2;
      return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void serialize(sne.ByteStream stream)
    {
      // Only reads: on an output stream nothing is written. Fields are read as two 64-bit ids then
      // four 32-bit amounts, in this order.
      if (!stream.isInput())
        return;
      sne.InputStream inputStream = stream as sne.InputStream;
      this.avatarId1 = inputStream.readUInt64();
      this.avatarId2 = inputStream.readUInt64();
      this.gold1 = inputStream.readUInt32();
      this.gold2 = inputStream.readUInt32();
      this.point1 = inputStream.readUInt32();
      this.point2 = inputStream.readUInt32();
    }
  }
}
