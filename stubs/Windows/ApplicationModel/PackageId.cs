// Stands in for the WinRT Windows.ApplicationModel.PackageId: the full name Name_Version_Architecture_ResourceId_PublisherId
// gives the family name Name_PublisherId.
namespace Windows.ApplicationModel
{
    public sealed class PackageId
    {
        internal PackageId(string fullName)
        {
            FullName = fullName;

            string[] parts = fullName.Split('_');
            if (parts.Length == 5)
            {
                FamilyName = parts[0] + "_" + parts[4];
            }
        }

        public string FullName { get; }

        public string FamilyName { get; }
    }
}
