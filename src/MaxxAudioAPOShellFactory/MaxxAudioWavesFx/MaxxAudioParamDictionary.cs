/*
 * Converts lists of enum names into dictionaries keyed by those names, whose values are the
 * members of the same name in the shared API enums. Each of the three builders walks its list and
 * parses every name. Names that do not exist in the target enum are skipped silently, so the
 * result holds only the overlap. An empty list gives an empty map.
 */
using MaxxAudioPro;
using System;
using System.Collections.Generic;

namespace MaxxAudioWavesFx
{
    internal class MaxxAudioParamDictionary
    {
        // api string and enum type mappings   
        public static Dictionary<string, APIValueType> BuildMap(List<string> strAppParams)
        {
            Dictionary<string, APIValueType> map = new Dictionary<string, APIValueType>();
            foreach (var item in strAppParams)
            {
                try
                {
                    // Assigning through the indexer means a duplicate name overwrites its earlier
                    // entry instead of throwing. Enum.Parse is case-sensitive here.
                    map[item] = (APIValueType)(Enum.Parse(typeof(APIValueType), item));
                }
                catch (Exception)
                {
                    // A name missing from the target enum makes Enum.Parse throw, and the catch
                    // skips that name only.
                    continue;
                }
            }
            return map;
        }

        public static Dictionary<string, ChunkValueType> BuildChunkMap(List<string> strAppChunks)
        {
            Dictionary<string, ChunkValueType> mapChunk = new Dictionary<string, ChunkValueType>();
            foreach (var itemChunk in strAppChunks)
            {
                try
                {
                    mapChunk[itemChunk] = (ChunkValueType)(Enum.Parse(typeof(ChunkValueType), itemChunk));
                }
                catch (Exception)
                {
                    continue;
                }
            }
            return mapChunk;
        }

        public static Dictionary<string, APIMeterValueType> BuildMeterMap(List<string> strAppMeters)
        {
            Dictionary<string, APIMeterValueType> mapMeter = new Dictionary<string, APIMeterValueType>();
            foreach (var itemMeter in strAppMeters)
            {
                try
                {
                    mapMeter[itemMeter] = (APIMeterValueType)(Enum.Parse(typeof(APIMeterValueType), itemMeter));
                }
                catch (Exception)
                {
                    continue;
                }
            }
            return mapMeter;
        }
    }
}
