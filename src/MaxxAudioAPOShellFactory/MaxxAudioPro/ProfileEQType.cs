/*
 * EQ profiles with explicit values, so each name stays bound to a fixed number even if members are
 * reordered: off is zero, custom is 26, and the 25 genre or content presets fill one through 25 in
 * between.
 */
namespace MaxxAudioPro
{
	public enum ProfileEQType
	{
		eProfileEQTypeEQOff = 0,
		eProfileEQTypeBlues = 1,
		eProfileEQTypeClassic = 2,
		eProfileEQTypeDance = 3,
		eProfileEQTypeDJSet = 4,
		eProfileEQTypeElectronic = 5,
		eProfileEQTypeEQFolk = 6,
		eProfileEQTypeHipHopHard = 7,
		eProfileEQTypeHipHopSoft = 8,
		eProfileEQTypeEQIndie = 9,
		eProfileEQTypeJazz = 10,
		eProfileEQTypeLoudness = 11,
		eProfileEQTypeEQLounge = 12,
		eProfileEQTypeMetal = 13,
		eProfileEQTypeMovies = 14,
		eProfileEQTypeOldies = 15,
		eProfileEQTypePiano = 16,
		eProfileEQTypePop = 17,
		eProfileEQTypeRB = 18,
		eProfileEQTypeRockHard = 19,
		eProfileEQTypeRockSoft = 20,
		eProfileEQTypeTriphop = 21,
		eProfileEQTypeUnplugged = 22,
		eProfileEQTypeYourTube_Lecture = 23,
		eProfileEQTypeYourTube_Music = 24,
		eProfileEQTypeYourTube_TV = 25,
		eProfileEQTypeCustom = 26,
	};
}
