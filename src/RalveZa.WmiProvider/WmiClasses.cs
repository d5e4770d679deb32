/*
 * Exposes settings to WMI through System.Management.Instrumentation. EnumerationAttribute
 * instances mirror single settings, and one RalveZaService instance carries the SetAttribute and
 * LockAttribute tasks that change them. Enumerating either class, or binding an attribute, first
 * registers the assembly-resolve handler from WmiUtils, and all data comes through
 * WmiRalveZaClient. Enumeration yields nothing while the service process is absent, but a bind or
 * task call for an unknown name throws InstanceNotFoundException. Task outcomes are returned as
 * int Status values taken from WmiSetAttributeStatus or WmiLockAttributeStatus.
 */
using System;
using System.Collections;
using System.Management.Instrumentation;
using System.ComponentModel;

namespace RalveZa.WmiProvider
{
/// <summary>
/// Each instance is keyed by AttributeName, which is the setting name without its leading "I".
/// Values are exposed as strings, so enum and Boolean settings share one shape.
/// </summary>
[ManagementEntity(Name = "EnumerationAttribute")]
public class WmiEnumerationAttribute {
    
    [ManagementProbe]
    public bool ReadOnly;
    
    [ManagementKey]
    [ManagementProbe]
    public String AttributeName;

    [ManagementProbe]
    public String DisplayNameLangCode;

    [ManagementProbe]
    public String DisplayName;

    [ManagementProbe]
    public String CurrentValue;

    [ManagementProbe]
    public bool IsLocked;

    /// <summary>
    /// Both constructors keep this equal to PossibleValues.Length.
    /// </summary>
    [ManagementProbe]
    public uint PossibleValueCount;

    [ManagementProbe]
    public String [] PossibleValues;

        /// <summary>
        /// possibleValues must not be null, because its Length is read. BuildEnumerationAttribute
        /// always passes an array.
        /// </summary>
        public WmiEnumerationAttribute(bool readOnly,
                                String attrName,
                                String langCode,
                                String displayName,
                                String currValue,
                                String[] possibleValues,
                                Boolean isLocked) 
        {
            this.ReadOnly = readOnly;
            this.AttributeName = attrName;
            this.DisplayNameLangCode = langCode;
            this.DisplayName = displayName;
            this.IsLocked = isLocked;
            this.CurrentValue = currValue;
            this.PossibleValueCount = (uint)possibleValues.Length;
            this.PossibleValues = possibleValues;
        }

    /// <summary>
    /// This is an iterator, so nothing below runs until WMI starts enumerating. It yields nothing
    /// rather than throwing when the RalveZa process is absent or the client returns null. The
    /// resolve handler is registered first so that assemblies the client code references can be
    /// found beside the running service.
    /// </summary>
    [ManagementEnumerator]
    public static IEnumerable EnumerateInstances()
    {
        WmiDebug.Info("WmiEnumerationAttribute: EnumerateInstances ---------------------------");
        if (WmiUtils.RalveZaServiceIsRunning())
        {
            try
            {
                WmiUtils.SetLoadReferenceLibraryHandler();
            }
            catch (Exception e)
            {
                WmiDebug.Error("WmiEnumerationAttribute: Exception " + e.Message);
            }

            var list = WmiRalveZaClient.GetEnumerationAttributes();
            if (list != null)
            {
                foreach (WmiEnumerationAttribute item in list)
                {
                    yield return item;
                }
            }
        }
        
        yield break;
    }

        /// <summary>
        /// WMI binds by key here. A null or unknown name, or any exception from the client, ends in
        /// InstanceNotFoundException. The one thrown for a missing item is caught below and
        /// replaced by a new one. On success, the found item's fields are copied into this
        /// instance.
        /// </summary>
        [ManagementBind]
        public WmiEnumerationAttribute(string AttributeName)
        {
            if (AttributeName == null)
            {
                WmiDebug.Error("WmiEnumerationAttribute: null attr name");
                throw new InstanceNotFoundException();
            }

            try
            {
                WmiUtils.SetLoadReferenceLibraryHandler();

                WmiDebug.Info("WmiEnumerationAttribute: bind by attr name " + AttributeName);

                WmiEnumerationAttribute item = WmiRalveZaClient.GetEnumerationAttributeByName(AttributeName);
                if (item == null)
                {
                    WmiDebug.Error("WmiEnumerationAttribute: could not find DO attr " + AttributeName);
                    throw new InstanceNotFoundException();
                }

                this.ReadOnly = item.ReadOnly;
                this.PossibleValues = item.PossibleValues;
                this.PossibleValueCount = (uint)item.PossibleValues.Length;
                this.AttributeName = item.AttributeName;
                this.CurrentValue = item.CurrentValue;
                this.DisplayName = item.DisplayName;
                this.DisplayNameLangCode = item.DisplayNameLangCode;
                this.IsLocked = item.IsLocked;
                WmiDebug.Info("WmiEnumerationAttribute: ret");
            }
            catch (Exception e) 
            {
                WmiDebug.Error("WmiEnumerationAttribute: Exception " + e.Message);
                throw new InstanceNotFoundException();
            }
        }


}


/// <summary>
/// A single WMI object whose only key value is "RalveZaService". It holds no other state and is the
/// target for the two tasks.
/// </summary>
[ManagementEntity(Name = "RalveZaService")]
public class WmiRalveZaService
{
    [ManagementKey]
    [ManagementProbe]
    public String Name;

    private const String INSTANCE_NAME = "RalveZaService";

    public WmiRalveZaService()
    {
        this.Name = INSTANCE_NAME;
    }

    /// <summary>
    /// Yields the one instance only while the RalveZa process is running.
    /// </summary>
    [ManagementEnumerator]
    public static IEnumerable EnumerateInstances()
    {
        WmiDebug.Info("WmiRalveZaService: EnumerateInstances");
        if (WmiUtils.RalveZaServiceIsRunning())
        {
            try
            {
                WmiUtils.SetLoadReferenceLibraryHandler();
            }
            catch (Exception e)
            {
                WmiDebug.Error("WmiRalveZaService: EnumerateInstances: Exception " + e.Message);
            }

            var item = new WmiRalveZaService();
            yield return item;
        }

        yield break;
    }

    /// <summary>
    /// Any name other than INSTANCE_NAME is rejected, and the string comparison is case-sensitive.
    /// </summary>
    [ManagementBind]
    public WmiRalveZaService(String name)
    {
        WmiDebug.Info("WmiRalveZaService: bind by name " + name);
        if (name != INSTANCE_NAME)
        {
            WmiDebug.Error("WmiRalveZaService: invalid name $" + name);
            throw new InstanceNotFoundException();
        }
        this.Name = name;
    }

    /// <summary>
    /// Looks the attribute up, then refuses read-only and then locked items with Not_Supported (2).
    /// Otherwise it delegates to SetAttributeValue, whose Success (0) or Failed (1) becomes Status.
    /// Lookup problems throw instead of setting Status. A setting that BuildEnumerationAttribute
    /// filters out cannot be set through this task, even if it exists.
    /// </summary>
    [ManagementTask]
    public void SetAttribute(String AttributeName, String Value, out int Status)
    {
        WmiEnumerationAttribute item = null;

        WmiDebug.Info("WmiRalveZaService: SetAttribute: Set " + AttributeName + " to " + Value);

        if (AttributeName == null)
        {
            WmiDebug.Error("WmiRalveZaService: SetAttribute: null attr name");
            throw new InstanceNotFoundException("Attribute name is null");
        }

        try
        {
            WmiDebug.Info("WmiRalveZaService: SetAttribute: Get " + AttributeName);
            item = WmiRalveZaClient.GetEnumerationAttributeByName(AttributeName);
        }
        catch (Exception e)
        {
            WmiDebug.Error("WmiRalveZaService: SetAttribute: could not find attr " + AttributeName);
            throw new InstanceNotFoundException("Exception: " + e.Message);
        }

        if (item == null)
        {
            WmiDebug.Error("WmiRalveZaService: SetAttribute: could not find attr " + AttributeName);
            throw new InstanceNotFoundException();
        }

        if (item.ReadOnly == true)
        {
            WmiDebug.Error("WmiRalveZaService: SetAttribute: cannot change read only attr " + AttributeName);
            Status = (int)WmiSetAttributeStatus.Not_Supported;
            return;
        }

        // Locked is treated like read only: return failure without changing
        if (item.IsLocked == true)
        {
            WmiDebug.Error("WmiRalveZaService: SetAttribute: cannot change locked attr " + AttributeName);
            Status = (int)WmiSetAttributeStatus.Not_Supported;
            return;
        }

        try
        {
            WmiDebug.Info("WmiRalveZaService: SetAttribute: Set " + AttributeName + " to " + Value);
            Status = (int)WmiRalveZaClient.SetAttributeValue(AttributeName, Value);
            WmiDebug.Info(String.Format("WmiRalveZaService: SetAttribute: Set {0} to {1} returned {2}",
                                        AttributeName, Value, Status));
        }catch (Exception e) {
            WmiDebug.Error("WmiRalveZaService: SetAttribute: Exception " + e.Message);
            Status = (int)WmiSetAttributeStatus.Failed;
          }
    }
 
    /// <summary>
    /// Unlike SetAttribute, this does not refuse read-only or already-locked items. The lookup only
    /// confirms that the name is exposed, and Status then holds Success (0) or Failed (1) from
    /// WmiRalveZaClient.LockAttribute.
    /// </summary>
    [ManagementTask]
    public void LockAttribute(String AttributeName, Boolean Locked, out int Status)
    {
        WmiEnumerationAttribute item = null;

        WmiDebug.Info(String.Format("WmiRalveZaService: LockAttribute: Set locked {0} to {1}", AttributeName, Locked));

        if (AttributeName == null)
        {
            WmiDebug.Error("WmiRalveZaService: LockAttribute: null attr name");
            throw new InstanceNotFoundException("Attribute name is null");
        }

        try
        {
            WmiDebug.Info("WmiRalveZaService: LockAttribute: Get " + AttributeName);
            item = WmiRalveZaClient.GetEnumerationAttributeByName(AttributeName);
        }
        catch (Exception e)
        {
            WmiDebug.Error("WmiRalveZaService: LockAttribute: exception " + e.Message);
            throw new InstanceNotFoundException();
        }

        if (item == null)
        {
            WmiDebug.Error("WmiRalveZaService: LockAttribute: could not find attr " + AttributeName);
            throw new InstanceNotFoundException();
        }

        try
        {
            WmiDebug.Info(String.Format("WmiRalveZaService: LockAttribute: Set {0} locked to {1}", AttributeName, Locked));
            Status = (int)WmiRalveZaClient.LockAttribute(AttributeName, Locked);
            WmiDebug.Info(String.Format("WmiRalveZaService: LockAttribute: Set {0} locked to {1} returned {2}",
                                        AttributeName, Locked, Status));
        }
        catch (Exception e)
        {
            WmiDebug.Error("WmiRalveZaService: LockAttribute: Exception setting attr " + e.Message);
            Status = (int)WmiLockAttributeStatus.Failed;  
        }
    }
}

/// <summary>
/// RunInstaller lets installutil run DefaultManagementInstaller, which registers the WMI classes
/// declared in this assembly.
/// </summary>
[RunInstaller(true)]
public class WmiInstall : DefaultManagementInstaller
{
}

/// <summary>
/// These numbers are what WMI callers receive in Status, so they must stay fixed.
/// </summary>
enum WmiSetAttributeStatus
{
        Success = 0,
        Failed = 1,
        Not_Supported = 2
};

enum WmiLockAttributeStatus
{
        Success = 0,
        Failed = 1
};

}
