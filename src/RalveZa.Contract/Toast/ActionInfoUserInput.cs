/*
 * Maps input keys to entered values, serialized as UserInput entries that each hold a Key and a
 * Value.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Toast
{
    [CollectionDataContract(ItemName = "UserInput", KeyName = "Key", ValueName = "Value")]
    public class ActionInfoUserInput : Dictionary<string, string>
    {
        public ActionInfoUserInput()
        {
        }
    }
}
