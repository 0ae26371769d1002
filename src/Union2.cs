/*
 * Overlays a 32-bit int with its four bytes, b0 through b3 in memory order.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Pack = 8)]
internal struct Union2
{
	[FieldOffset(0)]
	public int a;

	[FieldOffset(0)]
	public byte b0;

	[FieldOffset(1)]
	public byte b1;

	[FieldOffset(2)]
	public byte b2;

	[FieldOffset(3)]
	public byte b3;
}
