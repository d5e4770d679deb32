/*
 * Names meter readings for audio, voice, recording, NX head tracking and noise guard, numbered
 * from zero in declaration order, so inserting a member renumbers every later one.
 */
namespace MaxxAudioPro
{
	public enum APIMeterValueType
	{
		Meter_Audio_OutputLevel = 0,
		Meter_Voice_InputLevel,
		Meter_Voice_Analyzer,
		Meter_Voice_Aeq,
		Meter_Voice_Beam,
		Meter_Speech_Effect,
		Meter_Record_InputLevel,
		Meter_Record_Waveform,
		Meter_NX_IconHeadPosition,
		Meter_NX_MainHeadPosition,
		Meter_NX_TrackingStatus,
		Meter_Audio_ReducedProcessingIndication,
		Meter_NX_SurroundActiveMeter,
		Meter_NX_Surround,
		Meter_NoiseGuard_VoiceDetected
	};
}
