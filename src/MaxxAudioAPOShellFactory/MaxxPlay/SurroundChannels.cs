/*
 * Eight channel indices, zero to seven; SurroundChannelsCount equals eight, the channel count.
 */
namespace MaxxPlay
{
	public enum SurroundChannels
	{
		LeftChannel = 0,
		RightChannel,
		CenterChannel,
		LfeChannel,
		RearLeftChannel,
		RearRightChannel,
		SidesLeftChannel,
		SidesRightChannel,
		SurroundChannelsCount
	}
}
