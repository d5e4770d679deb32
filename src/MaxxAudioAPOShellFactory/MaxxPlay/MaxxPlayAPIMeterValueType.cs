/*
 * These NX meters are numbered 0, 1 and 2 here but 9, 10 and 13 in APIMeterValueType.
 */
namespace MaxxPlay
{
	public enum MaxxPlayAPIMeterValueType
	{
		Meter_NX_MainHeadPosition = 0,
		Meter_NX_TrackingStatus,   
		Meter_NX_Surround      
	};
}
