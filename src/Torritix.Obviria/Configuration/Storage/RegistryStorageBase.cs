/*
 * Maps typed configuration values and metadata objects onto registry values under a root key, and
 * leaves the actual registry access to three abstract primitives that subclasses supply. Reads go
 * through DoTryGetValue, which asks for the value with a marker default so that absence can be
 * detected, then decodes it by target type. Writes go through DoSetValue, which picks a registry
 * kind and encoding per type, so each read case must undo the matching write case. Null is written
 * as a marker string, arrays as multi-strings, and metadata as a binary blob beside the value
 * under the key plus ".Metadata".
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;

using Torritix.Obviria.FrameworkCore;
using Torritix.Obviria.FrameworkCore.Reflection;
using Torritix.Obviria.FrameworkCore.Serialization;
using Torritix.Obviria.FrameworkCore.IO;

namespace Torritix.Obviria.Configuration.Storage
{
    /// <summary>
    /// Provides a base class for all storages which store the configuration key/values in the local registry.
    /// </summary>
    public abstract class RegistryStorageBase : ConfigStorage
    {
        #region Nested types

        /// <summary>
        /// The numbers match Microsoft.Win32.RegistryValueKind member for member, which
        /// RegistryStorage relies on when it casts this enum to that one.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        protected enum LocalRegistryValueKind
        {
            None = -1,
            Unknown = 0,
            String = 1,
            ExpandString = 2,
            Binary = 3,
            DWord = 4,
            MultiString = 7,
            QWord = 11
        }
        
        #endregion

        #region Fields

        /// <summary>
        /// Marker string written in place of a null value or a null array item; on read it is
        /// recognised and turned back into null.
        /// </summary>
        private const string NULL_VALUE = "NULL-B27CDAF2-8694-4580-90EE-C1D6FB311A96";
        /// <summary>
        /// Passed as the default to GetRegistryValue and never written; getting it back means the
        /// value does not exist.
        /// </summary>
        private const string DEFAULT_VALUE = "DEFAULT-D5A6142A-B230-413C-BEEF-6889DCB4B170";

        /// <summary>
        /// Target types whose registry form differs from the CLR value. The index the map returns
        /// is matched against cases 0 to 7 in DoTryGetValue, so this order and those cases must
        /// change together.
        /// </summary>
        private static readonly CaseMap<Type> _SingleValueTypeCaseMap = new CaseMap<Type>(
            typeof(uint),
            typeof(ulong),
            typeof(IntPtr),
            typeof(UIntPtr),
            typeof(float),
            typeof(double),
            typeof(DateTime),
            typeof(TimeSpan));

        /// <summary>
        /// Array element types that DoTryGetValue can parse from a multi-string item. Each type's
        /// position is its case number, 0 to 16, in the translator switch, so the two must stay in
        /// the same order.
        /// </summary>
        private static readonly CaseMap<Type> _ArrayValueTypeCaseMap = new CaseMap<Type>(
            typeof(bool),
            typeof(byte),
            typeof(sbyte),
            typeof(short),
            typeof(ushort),
            typeof(int),
            typeof(char),
            typeof(float),
            typeof(uint),
            typeof(long),
            typeof(ulong),
            typeof(double),
            typeof(IntPtr),
            typeof(UIntPtr),
            typeof(string),
            typeof(DateTime),
            typeof(TimeSpan));

        /// <summary>
        /// Prefix for every composite path; it is joined to the key by plain concatenation.
        /// </summary>
        private readonly string _RootKey;

        #endregion

        protected RegistryStorageBase(string rootKey)
        {
            _RootKey = (string)new Path<BackSlash>(rootKey).TrimEnd();
        }

        #region ConfigStorage implementation

        /// <summary>
        /// Every write goes straight to SetRegistryValue, so this class holds nothing to flush.
        /// </summary>
        internal sealed override void Flush()
        {
        }

        /// <summary>
        /// Accepts a primitive, enum, string, DateTime or TimeSpan, an array whose element is one
        /// of those, or a Nullable of one of those. Only SetValue checks this, so reads are not
        /// limited by it. For example, int[] and int? pass, while decimal fails, and so does
        /// int?[], because its element int? is not itself in the valid set.
        /// </summary>
        protected sealed override bool CanStore<T>()
        {
            var valueType = typeof(T);

            bool IsValid(Type argType)
            {
                var argTypeInfo = argType.GetTypeInfo();

                if (argTypeInfo.IsPrimitive || // covers bool, byte, sbyte, short, ushort, int, uint, long, ulong, char, float, double, IntPtr, UIntPtr
                    argTypeInfo.IsEnum ||
                    argType == typeof(string) ||
                    argType == typeof(DateTime) ||
                    argType == typeof(TimeSpan))
                {
                    return true;
                }
                
                return false;
            }

            // Returns false only when all three forms fail: the type itself, its array element,
            // and the single argument of Nullable<>.
            if (!IsValid(valueType) &&
                (!valueType.IsArray || !valueType.HasElementType || !IsValid(valueType.GetElementType())) &&
                !(valueType.GetTypeInfo().IsGenericType && valueType.GetGenericTypeDefinition() == typeof(Nullable<>) &&
                  valueType.GetGenericArguments() is var genericTypeArguments && genericTypeArguments.Length == 1 &&
                  IsValid(genericTypeArguments[0])))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false with default(T) when the registry has no value. Otherwise it decodes along
        /// the array path or the single-value path and either returns true or throws; it never
        /// returns false there.
        /// </summary>
        protected sealed override bool DoTryGetValue<T>(string fullKey, out T value)
        {
            var valueCompositePath = GetValueCompositePath(fullKey);
            
            var boxedRegValue = GetRegistryValue(valueCompositePath, DEFAULT_VALUE);
            // Relies on GetRegistryValue returning the given default when the value is missing.
            if (boxedRegValue.Equals(DEFAULT_VALUE))
            {
                value = default;
                return false;
            }

            var destinationType = typeof(T);

            // Arrays are stored as multi-strings, or as the null marker string when the array
            // itself was null.
            if (destinationType.IsArray && destinationType.HasElementType)
            {
                var elementType = destinationType.GetElementType();

                switch (boxedRegValue)
                {
                    // A null array written by DoSetValue comes back as null.
                    case string regStringValue when regStringValue == NULL_VALUE:
                        value = (T)(object)null;
                        break;
                    
                    // Any other plain string cannot be an array, so the stored data does not match
                    // the requested type.
                    case string regStringValue:
                        throw new StorageIntegrityException($"Unexpected string value '{regStringValue}' for the array of '{elementType.FullName}' types");
                    
                    case string[] regArrayValues:
                    {
                        // An empty multi-string yields an empty array of elementType; a translator
                        // is chosen only when there are items to parse.
                        var itemsConfigValue = Array.CreateInstance(elementType, regArrayValues.Length);

                        if (regArrayValues.Length > 0)
                        {
                            Func<string, object> translator;

                            // Picks a parser by the element type's position in
                            // _ArrayValueTypeCaseMap. Each parser reverses the text the write side
                            // produced with Convert.ToString or with the fixed DateTime and
                            // TimeSpan formats.
                            switch (_ArrayValueTypeCaseMap[elementType])
                            {
                                case 0 /*typeof(bool)*/:
                                    translator = item => bool.Parse(item);
                                    break;
                                
                                case 1 /*typeof(byte)*/:
                                    translator = item => byte.Parse(item);
                                    break;
                                
                                case 2 /*typeof(sbyte)*/:
                                    translator = item => sbyte.Parse(item);
                                    break;
                                
                                case 3 /*typeof(short)*/:
                                    translator = item => short.Parse(item);
                                    break;
                                
                                case 4 /*typeof(ushort)*/:
                                    translator = item => ushort.Parse(item);
                                    break;
                                
                                case 5 /*typeof(int)*/:
                                    translator = item => int.Parse(item);
                                    break;
                                
                                case 6 /*typeof(char)*/:
                                    translator = item => char.Parse(item);
                                    break;
                                
                                case 7 /*typeof(float)*/:
                                    translator = item => float.Parse(item);
                                    break;
                                
                                case 8 /*typeof(uint)*/:
                                    translator = item => uint.Parse(item);
                                    break;
                                
                                case 9 /*typeof(long)*/:
                                    translator = item => long.Parse(item);
                                    break;
                                
                                case 10 /*typeof(ulong)*/:
                                    translator = item => ulong.Parse(item);
                                    break;
                                
                                case 11 /*typeof(double)*/:
                                    translator = item => double.Parse(item);
                                    break;
                                
                                case 12 /*typeof(IntPtr)*/:
                                    translator = item => new IntPtr(int.Parse(item));
                                    break;
                                
                                case 13 /*typeof(UIntPtr)*/:
                                    translator = item => new UIntPtr(uint.Parse(item));
                                    break;
                                
                                case 14 /*typeof(string)*/:
                                    // Mirrors the write side, which stores a null item as
                                    // NULL_VALUE.
                                    translator = item => item == NULL_VALUE ? null : ConvertEx.ChangeType(item, elementType);
                                    break;
                                
                                // ReSharper disable once SwitchStatementMissingSomeCases
                                case 15 /*typeof(DateTime)*/:
                                {
                                    // Reads the sortable "s" pattern that DoSetValue writes for
                                    // DateTime items.
                                    translator = item => DateTime.Parse(item);
                                    break;
                                }
                                
                                case 16 /*typeof(TimeSpan)*/:
                                {
                                    // Reads the d.hh:mm:ss.fffffff text the write side uses, so 1
                                    // day, 2 hours, 3 minutes and 4.5 seconds round-trips as
                                    // "1.02:03:04.5000000".
                                    translator = item => TimeSpan.Parse(item);
                                    break;
                                }
                                
                                // Enum items were written as their names by Convert.ToString, so
                                // Enum.Parse turns them back; any other element type throws.
                                default:
                                    if (elementType.GetTypeInfo().IsEnum)
                                    {
                                        translator = item => Enum.Parse(elementType, item);
                                        break;
                                    }
                                    throw new ArgumentOutOfRangeException(nameof(elementType));
                            }
                            
                            for(var i = 0; i < regArrayValues.Length; ++i)
                            {
                                // Array.SetValue unboxes each parsed object into the typed array,
                                // so the translator's result must match elementType.
                                itemsConfigValue.SetValue(translator(regArrayValues[i]), i);
                            }
                        }

                        value = (T)(object)itemsConfigValue;
                        break;
                    }

                    // A DWord, QWord or binary value under this key arrives as int, long or
                    // byte[], none of which fits an array request.
                    default:
                        throw new StorageIntegrityException($"Unexpected '{boxedRegValue.GetType().FullName}' registry type");
                }
            }
            else
            {
                // Types with a special registry encoding are decoded first; all other types are
                // handed on as they were read.
                object boxedConfigValue;

                switch (_SingleValueTypeCaseMap[destinationType])
                {
                    // ReSharper disable once SwitchStatementMissingSomeCases
                    case 0 /*typeof(uint)*/:
                        // A uint is written as the int with the same bits, so the unchecked casts
                        // restore it: a stored -1 gives 4294967295.
                        boxedConfigValue = unchecked((uint)(int)boxedRegValue);
                        break;
                    
                    // ReSharper disable once SwitchStatementMissingSomeCases
                    case 1 /*typeof(ulong)*/:
                        // ulong uses the same bit reinterpretation from the signed QWord, so -1
                        // becomes 18446744073709551615.
                        boxedConfigValue = unchecked((ulong)(long)boxedRegValue);
                        break;
                    
                    // ReSharper disable once SwitchStatementMissingSomeCases
                    case 2 /*typeof(IntPtr)*/:
                        // The write side stored a DWord in 4-byte-pointer processes and a QWord in
                        // 8-byte ones, so the unboxing cast must follow the same pointer size.
                        switch (IntPtr.Size)
                        {
                            case sizeof(int):
                                boxedConfigValue = new IntPtr((int)boxedRegValue);
                                break;

                            case sizeof(long):
                                boxedConfigValue = new IntPtr((long)boxedRegValue);
                                break;

                            default:
                                throw new InvalidOperationException($"Unexpected IntPtr.Size of {UIntPtr.Size}");
                        }
                        break;
                        
                    // ReSharper disable once SwitchStatementMissingSomeCases
                    case 3 /*typeof(UIntPtr)*/:
                        // UIntPtr reverses the signed storage the same way, choosing uint or ulong
                        // by pointer size.
                        switch (UIntPtr.Size)
                        {
                            case sizeof(int):
                                boxedConfigValue = new UIntPtr(unchecked((uint)(int)boxedRegValue));
                                break;

                            case sizeof(long):
                                boxedConfigValue = new UIntPtr(unchecked((ulong)(long)boxedRegValue));
                                break;

                            default:
                                throw new InvalidOperationException($"Unexpected UIntPtr.Size of {UIntPtr.Size}");
                        }
                        break;

                    // ReSharper disable once SwitchStatementMissingSomeCases
                    case 4 /*typeof(float)*/:
                        // A float is stored as the int holding its bit pattern, so 1.0f is stored
                        // as 1065353216 and rebuilt here.
                        boxedConfigValue = BitConverter.ToSingle(BitConverter.GetBytes((int)boxedRegValue), 0);
                        break;
                    
                    // ReSharper disable once SwitchStatementMissingSomeCases
                    case 5 /*typeof(double)*/:
                        // Doubles use the same scheme with a 64-bit QWord.
                        boxedConfigValue = BitConverter.ToDouble(BitConverter.GetBytes((long)boxedRegValue), 0);
                        break;
                    
                    // ReSharper disable once SwitchStatementMissingSomeCases
                    case 6 /*typeof(DateTime)*/:
                        // DateTime and TimeSpan are stored as strings and parsed back.
                        boxedConfigValue = DateTime.Parse((string)boxedRegValue);
                        break;
                    
                    // ReSharper disable once SwitchStatementMissingSomeCases
                    case 7 /*typeof(TimeSpan)*/:
                        boxedConfigValue = TimeSpan.Parse((string)boxedRegValue);
                        break;
                    
                    // Everything else, including bool, enums, strings and Nullable forms, lands
                    // here. The null marker becomes null, nullable float and double are decoded
                    // from their bits like the plain types, and any other registry object is left
                    // for ConvertEx.ChangeType.
                    default:
                        if (boxedRegValue.Equals(NULL_VALUE))
                            boxedConfigValue = null;
                        else if (Nullable.GetUnderlyingType(destinationType) == typeof(float))
                            boxedConfigValue = BitConverter.ToSingle(BitConverter.GetBytes((int)boxedRegValue), 0);
                        else if (Nullable.GetUnderlyingType(destinationType) == typeof(double))
                            boxedConfigValue = BitConverter.ToDouble(BitConverter.GetBytes((long)boxedRegValue), 0);
                        else
                            boxedConfigValue = boxedRegValue;
                        break;
                }

                // For the special types above, the decoded object already has type T before this
                // conversion.
                value = (T)(object)ConvertEx.ChangeType(boxedConfigValue, typeof(T));
            }

            return true;
        }

        /// <summary>
        /// Chooses a registry kind and an encoding for each runtime type, and DoTryGetValue
        /// reverses each one, so a change on one side needs the matching change on the other.
        /// </summary>
        protected sealed override void DoSetValue<T>(string fullKey, T value)
        {
            var valueCompositePath = GetValueCompositePath(fullKey);
            
            var sourceType = typeof(T);

            object boxedRegValue;
            LocalRegistryValueKind regValueKind;
            // Arrays become a multi-string with one text item per element, and a null array
            // becomes the null marker string.
            if (sourceType.IsArray && sourceType.HasElementType)
            {
                if (value != null)
                {
                    var sourceArray = (Array)(object)value;

                    var regArrayValues = new string[sourceArray.Length];
                    for(var i = 0; i < sourceArray.Length; ++i)
                    {
                        switch (sourceArray.GetValue(i))
                        {
                            case DateTime regDateTimeItem: //provided the item is of the 'DateTime' kind
                                regArrayValues[i] = regDateTimeItem.ToString("s"); //ISO 8601
                                break;
                            
                            case TimeSpan regTimeSpanItem:
                                regArrayValues[i] = regTimeSpanItem.ToString(@"d\.hh\:mm\:ss\.fffffff");
                                break;
                            
                            // Of the element types CanStore accepts, only string can hold null, so
                            // this covers null strings inside a string array.
                            case null:
                                regArrayValues[i] = NULL_VALUE;
                                break;
                            
                            default: //in all other cases call the static Convert class to produce the initial string
                                regArrayValues[i] = Convert.ToString(sourceArray.GetValue(i));
                                break;
                        }
                    }
                    
                    SetRegistryValue(valueCompositePath, regArrayValues, LocalRegistryValueKind.MultiString);
                    return;
                }
                else
                {
                    SetRegistryValue(valueCompositePath, NULL_VALUE, LocalRegistryValueKind.String);
                    return;
                }
            }
            else
            {
                // switch (true) with when guards tests each type in order and takes the first
                // match. A Nullable that has a value matches its underlying type, because boxing
                // yields that type.
                switch (true)
                {
                    // bool, the smaller integral types and char keep their own boxed type and
                    // reach SetRegistryValue with the DWord kind.
                    case var _ when value is bool:
                    {
                        regValueKind = LocalRegistryValueKind.DWord;
                        boxedRegValue = value;
                        break;
                    }

                    case var _ when value is byte:
                    {
                        regValueKind = LocalRegistryValueKind.DWord;
                        boxedRegValue = value;
                        break;
                    }

                    case var _ when value is sbyte:
                    {
                        regValueKind = LocalRegistryValueKind.DWord;
                        boxedRegValue = value;
                        break;
                    }

                    case var _ when value is short:
                    {
                        regValueKind = LocalRegistryValueKind.DWord;
                        boxedRegValue = value;
                        break;
                    }

                    case var _ when value is ushort:
                    {
                        regValueKind = LocalRegistryValueKind.DWord;
                        boxedRegValue = value;
                        break;
                    }

                    case var _ when value is int:
                    {
                        regValueKind = LocalRegistryValueKind.DWord;
                        boxedRegValue = value;
                        break;
                    }

                    case var _ when value is uint:
                    {
                        regValueKind = LocalRegistryValueKind.DWord;
                        // Turns the uint into the int with the same bits so that it fits a signed
                        // DWord: 4294967295 is stored as -1, which DoTryGetValue turns back.
                        var safeRegValue = (int)(uint)(object)value;
                        boxedRegValue = safeRegValue;
                        break;
                    }
                    
                    case var _ when value is char:
                    {
                        regValueKind = LocalRegistryValueKind.DWord;
                        boxedRegValue = value;
                        break;
                    }

                    case var _ when value is float singleValue:
                    {
                        regValueKind = LocalRegistryValueKind.DWord;
                        // Stores the float's IEEE bit pattern, so 1.0f becomes 1065353216 and the
                        // read side rebuilds the exact value.
                        var safeRegValue = BitConverter.ToInt32(BitConverter.GetBytes(singleValue), 0);
                        boxedRegValue = safeRegValue;
                        break;
                    }

                    case var _ when value is long:
                    {
                        regValueKind = LocalRegistryValueKind.QWord;
                        boxedRegValue = value;
                        break;
                    }

                    case var _ when value is ulong:
                    {
                        regValueKind = LocalRegistryValueKind.QWord;
                        // ulong gets the same signed reinterpretation as uint, stored as a QWord.
                        var safeRegValue = (long)(ulong) (object) value;
                        boxedRegValue = safeRegValue;
                        break;
                    }
                    case var _ when value is double doubleValue:
                    {
                        regValueKind = LocalRegistryValueKind.QWord;
                        // The double's bits go into a QWord the same way.
                        var safeRegValue = BitConverter.ToInt64(BitConverter.GetBytes(doubleValue), 0);
                        boxedRegValue = safeRegValue;
                        break;
                    }

                    case var _ when value is IntPtr:
                    {
                        var regValue = (IntPtr)(object)value;

                        // The registry kind follows the process pointer size, DWord for 4 bytes
                        // and QWord for 8, and the read side mirrors this.
                        switch (IntPtr.Size)
                        {
                            case sizeof(int):
                                regValueKind = LocalRegistryValueKind.DWord;
                                boxedRegValue = regValue.ToInt32();
                                break;

                            case sizeof(long):
                                regValueKind = LocalRegistryValueKind.QWord;
                                boxedRegValue = regValue.ToInt64();
                                break;

                            default:
                                throw new InvalidOperationException($"Unexpected IntPtr.Size of {IntPtr.Size}");
                        }
                        break;
                    }

                    case var _ when value is UIntPtr:
                    {
                        var regValue = (UIntPtr) (object) value;

                        switch (UIntPtr.Size)
                        {
                            case sizeof(int):
                                regValueKind = LocalRegistryValueKind.DWord;
                                var safeRegValue = unchecked((int)regValue.ToUInt32());
                                boxedRegValue = safeRegValue;
                                break;

                            case sizeof(long):
                                regValueKind = LocalRegistryValueKind.QWord;
                                var safeRegValue2 = unchecked((long)regValue.ToUInt64());
                                boxedRegValue = safeRegValue2;
                                break;

                            default:
                                throw new InvalidOperationException($"Unexpected UIntPtr.Size of {UIntPtr.Size}");
                        }
                        break;
                    }

                    case var _ when value is string:
                    {
                        regValueKind = LocalRegistryValueKind.String;
                        boxedRegValue = value;
                        break;
                    }

                    case var _ when value is DateTime:
                    {
                        var regValue = (DateTime)(object)value;
                        regValueKind = LocalRegistryValueKind.String;
                        // Same sortable pattern as array items.
                        var safeRegValue = regValue.ToString("s"); //ISO 8601
                        boxedRegValue = safeRegValue;
                        break;
                    }

                    case var _ when value is TimeSpan:
                    {
                        var regValue = (TimeSpan) (object) value;
                        regValueKind = LocalRegistryValueKind.String;
                        var safeRegValue = regValue.ToString(@"d\.hh\:mm\:ss\.fffffff");
                        boxedRegValue = safeRegValue;
                        break;
                    }

                    case var _ when value is Enum:
                    {
                        var regValue = (Enum)(object)value;
                        regValueKind = LocalRegistryValueKind.String;
                        // Enums are stored by their name text, not their number.
                        var safeRegValue = regValue.ToString();
                        boxedRegValue = safeRegValue;
                        break;
                    }

                    // Reached only after every type test has failed, because is never matches
                    // null; this covers a null string or an empty Nullable.
                    case var _ when value == null:
                    {
                        regValueKind = LocalRegistryValueKind.String;
                        boxedRegValue = NULL_VALUE;
                        break;
                    }

                    // Every type CanStore accepts has a case above, so a call made through
                    // SetValue does not get here.
                    default:
                        throw new StorageIntegrityException($"Unexpected value type '{sourceType.FullName}'");
                }
            }
            
            // Single values share this call; the array branches return after writing their own.
            SetRegistryValue(valueCompositePath, boxedRegValue, regValueKind);
        }

        /// <summary>
        /// Deletes only the value; the metadata stored under the .Metadata path stays.
        /// </summary>
        protected sealed override void DoRemoveValue(string fullKey)
        {
            var valueCompositePath = GetValueCompositePath(fullKey);

            DeleteRegistryValue(valueCompositePath);
        }
        
        /// <summary>
        /// The blob starts with the metadata type's name, written by BinaryWriter, followed by
        /// whatever that type serialised. The type is resolved from the name, an instance is
        /// created through ActivatorEx, and the instance reads its own fields.
        /// </summary>
        protected override bool DoTryGetMetadata(string fullKey, out ConfigMetadata metadata)
        {
            var metadataCompositePath = GetMetadataCompositePath(fullKey);

            var regValue = GetRegistryValue(metadataCompositePath, DEFAULT_VALUE);
            // Same missing-value test as DoTryGetValue.
            if (regValue.Equals(DEFAULT_VALUE))
            {
                metadata = null;
                return false;
            }

            // The cast expects the byte array that DoSetMetadata stores as a Binary value.
            using(var metadataSource = new MemoryStream((byte[])regValue))
            using (var reader = new BinaryReader(metadataSource))
            {
                var metadataType = TypeEx.GetType(reader.ReadString());
                metadata = (ConfigMetadata)ActivatorEx.CreateInstance(metadataType);
                // The deserializer shares the stream, so it starts right after the type name the
                // reader consumed.
                var serializer = new BinaryDeserializer(metadataSource);
                metadata.Deserialize(serializer);

                return true;
            }
        }

        /// <summary>
        /// Writes the blob DoTryGetMetadata expects, with the type name first and then the
        /// metadata's own serialisation, stored as one Binary value.
        /// </summary>
        protected override void DoSetMetadata(string fullKey, ConfigMetadata metadata)
        {
            using (var metadataSource = new MemoryStream())
            using (var writer = new BinaryWriter(metadataSource))
            {
                var metadataType = metadata.GetType();
                // Written as an assembly-qualified name so that the read side can resolve the type
                // from the name alone.
                var assemblyQualifiedTypeName = FrameworkCore.ObjectExtension.System_Type.GetAssemblyQualifiedNameCached(metadataType);
                writer.Write(assemblyQualifiedTypeName);
                // Flushing the writer puts the name into the stream before the serializer appends
                // after it, which keeps the order the reader needs.
                writer.Flush();

                var serializer = new BinarySerializer(metadataSource);
                metadata.Serialize(serializer);

                metadataSource.Flush();

                // ToArray copies the whole buffer regardless of the current position.
                var metadataSourceRawBytes = metadataSource.ToArray();

                var metadataCompositePath = GetMetadataCompositePath(fullKey);
                SetRegistryValue(metadataCompositePath, metadataSourceRawBytes, LocalRegistryValueKind.Binary);
            }
        }

        protected override void DoRemoveMetadata(string fullKey)
        {
            var metadataCompositePath = GetMetadataCompositePath(fullKey);
            DeleteRegistryValue(metadataCompositePath);
        }

        #endregion

        /// <summary>
        /// No separator is inserted, so any separator between the root and the key must already be
        /// part of fullKey.
        /// </summary>
        private string GetValueCompositePath(string fullKey) =>
            _RootKey + fullKey;
        /// <summary>
        /// The metadata path is the value path plus ".Metadata": root R and key K give
        /// R+K+".Metadata" beside the value at R+K.
        /// </summary>
        private string GetMetadataCompositePath(string fullKey) =>
            _RootKey + fullKey + ".Metadata";

        /// <summary>
        /// Implementations must return defaultValue when the value is missing, since both read
        /// methods detect absence by getting DEFAULT_VALUE back.
        /// </summary>
        protected abstract object GetRegistryValue(string compositePath, object defaultValue);
        /// <summary>
        /// The object passed in may be a boxed number, a string, a string[] or a byte[], and
        /// valueType names the registry kind to store it as.
        /// </summary>
        protected abstract void SetRegistryValue(string compositePath, object value, LocalRegistryValueKind valueType);
        protected abstract void DeleteRegistryValue(string compositePath);
    }
}
