/*
 * Camera error codes: unknown error is -1, so success falls to zero.
 */
namespace MaxxAudioPro
{
	public enum NxCameraErrorCodes
	{
		 eNxUnknowError = -1,
		 eNxSuccess,
		 eNxCameraInUse,
		 eNxCameraIsDetached,
		 eNxMediaTypeNotSupported,
		 eNxCameraNotAvailable
	};
}
