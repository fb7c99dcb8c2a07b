/// <summary>
/// Contract for a 16-bit checksum, as a ushort, computed over a byte array.
/// </summary>
public interface IChecksum16
{
	ushort Compute(byte[] data);
}
