/*
 * Pairs a toast friendly name with its contract name; equality and hash code use only the friendly
 * name, so a hash set holds at most one entry per friendly name.
 */
namespace Torritix.Enterprise.Client.Framework.Plugin.Toast
{

    public class FriendlyNameWithMetadata
    {
        public string FriendlyName
        {
            get;
            set;
        }
        public string ContractName { get; set; }
    
        public override int GetHashCode()
        {
            return FriendlyName.GetHashCode();
        }
    
        public override bool Equals(object obj)
        {
            FriendlyNameWithMetadata myObj = obj as FriendlyNameWithMetadata;
            return (myObj != null) && this.FriendlyName.Equals(myObj.FriendlyName);
        }
    }
}
