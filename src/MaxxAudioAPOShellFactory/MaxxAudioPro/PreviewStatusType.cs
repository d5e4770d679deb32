/*
 * Camera preview states numbered from zero (off) to five (disconnected).
 */
namespace MaxxAudioPro
{
	public enum PreviewStatusType
	{
		CameraOff = 0,
		CameraOn,
		NoCamera,
		CameraInUse,
		CameraAvailable,
		CameraDisconnected
	}
}
