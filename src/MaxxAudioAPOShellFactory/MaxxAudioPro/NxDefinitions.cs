namespace MaxxAudioPro
{
	public enum NxDefinitions
	{
		/// <summary>
		/// OldDefinition is 0, so an unset value of this type means the old definition.
		/// </summary>
		OldDefinition = 0,
		NewDefinition	// Only available when IRdimKey_AUD_NX_DEFINITION == IRdimKey_AUD_NX_STR_DEFINITION_VALUE2
	};
}
