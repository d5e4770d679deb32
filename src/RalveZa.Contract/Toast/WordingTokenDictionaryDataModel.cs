/*
 * String dictionary that data contracts serialize with entries named WordingTokenDictionary, each
 * holding Key and Value elements.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Toast
{
    [CollectionDataContract(ItemName = "WordingTokenDictionary", KeyName = "Key", ValueName = "Value")]
    public class WordingTokenDictionaryDataModel : Dictionary<string, string>
    {
        public WordingTokenDictionaryDataModel()
        {
        }
    }
}
