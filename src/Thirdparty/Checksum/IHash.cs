/// <summary>
/// Contract for a 32-bit hash, as a uint, computed over a byte array.
/// </summary>
public interface IHash
{
	uint Compute(byte[] data);
}
