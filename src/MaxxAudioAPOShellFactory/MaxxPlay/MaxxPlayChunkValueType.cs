/*
 * Chunk value identifiers; the only member, CameraList, equals zero.
 */
namespace MaxxPlay
{
	public enum MaxxPlayChunkValueType
	{
		CameraList
	};
}
