/*
 * Holds a settings item's description, supported values and three access flags (read-only,
 * internal, locked), keeping each flag both as a stored bool and as an expression that computes
 * the effective flag from a context. Setters record edits in per-field changed flags through
 * ManagePropertyChanged. Assigning an expression drops its cached delegate, so the matching
 * function getter compiles the new one on first read. Constructors accept the default expressions,
 * caller expressions, expressions with precompiled delegates, or Serialize.Linq JSON strings. The
 * Update overloads overwrite stored values from optional arguments or from a
 * SettingsBaseItemMetadata snapshot.
 */
using System.Linq.Expressions;
using Torritix.Obviria.FrameworkCore;
using RalveZa.Contract.Settings;
using Serialize.Linq.Nodes;
using Serialize.Linq.Serializers;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal class PersistentSettingsItemMetadata : ManagePropertyChanged
    {
        /// <summary>
        /// Each default reads the matching stored flag through context.Item.Metadata, so until a
        /// custom expression replaces it the computed flag follows the stored bool of the context's
        /// item. Each default exists both as an expression and as a precompiled delegate.
        /// </summary>
        public static readonly Expression<FlagHandler> DEFAULT_IS_READ_ONLY_EXPRESSION = context => context.Item.Metadata.IsReadOnly;
        public static readonly FlagHandler DEFAULT_IS_READ_ONLY_FUNCTION = context => context.Item.Metadata.IsReadOnly;
        public static readonly Expression<FlagHandler> DEFAULT_IS_INTERNAL_EXPRESSION = context => context.Item.Metadata.IsInternal;
        public static readonly FlagHandler DEFAULT_IS_INTERNAL_FUNCTION = context => context.Item.Metadata.IsInternal;
        public static readonly Expression<FlagHandler> DEFAULT_IS_LOCKED_EXPRESSION = context => context.Item.Metadata.IsLocked;
        public static readonly FlagHandler DEFAULT_IS_LOCKED_FUNCTION = context => context.Item.Metadata.IsLocked;

        /// <summary>
        /// Description and supported values each carry only a value changed flag and have no
        /// expression form.
        /// </summary>
        private string _Description;
        private bool _IsDescriptionChanged;
        private string[] _SupportedValues;
        private bool _IsSupportedValuesChanged;

        /// <summary>
        /// Each of the three flags keeps a stored bool, an expression for the effective value and a
        /// cached delegate compiled from that expression. The bool and the expression have separate
        /// changed flags.
        /// </summary>
        private bool _IsReadOnly;
        private bool _IsIsReadOnlyChanged;
        private Expression<FlagHandler> _IsReadOnlyExpression;
        private FlagHandler _IsReadOnlyFunction;
        private bool _IsIsReadOnlyExpressionChanged;
        private bool _IsInternal;
        private bool _IsIsInternalChanged;
        private Expression<FlagHandler> _IsInternalExpression;
        private FlagHandler _IsInternalFunction;
        private bool _IsIsInternalExpressionChanged;
        private bool _IsLocked;
        private bool _IsIsLockedChanged;
        private Expression<FlagHandler> _IsLockedExpression;
        private FlagHandler _IsLockedFunction;
        private bool _IsIsLockedExpressionChanged;

        public string Description
        {
            get
            {
                return _Description;
            }

            set
            {
                SetValue(out _IsDescriptionChanged, out _Description, value);
            }
        }

        public bool IsDescriptionChanged { get { return _IsDescriptionChanged; } }

        public string[] SupportedValues
        {
            get
            {
                return _SupportedValues;
            }

            set
            {
                SetValue(out _IsSupportedValuesChanged, out _SupportedValues, value);
            }
        }

        public bool IsSupportedValuesChanged { get { return _IsSupportedValuesChanged; } }

        public bool IsReadOnly
        {
            get
            {
                return _IsReadOnly;
            }

            set
            {
                // Marks IsIsReadOnlyChanged true on every assignment, including one that repeats
                // the current value.
                SetValue(out _IsIsReadOnlyChanged, out _IsReadOnly, value);
            }
        }

        public bool IsIsReadOnlyChanged { get { return _IsIsReadOnlyChanged; } }

        public Expression<FlagHandler> IsReadOnlyExpression
        {
            get
            {
                return _IsReadOnlyExpression;
            }

            set
            {
                // Clears the cached read-only delegate, so IsReadOnlyFunction compiles this
                // expression on its next read.
                SetValue(out _IsIsReadOnlyExpressionChanged, out _IsReadOnlyFunction, out _IsReadOnlyExpression, value);
            }
        }

        /// <summary>
        /// Compiles on first read when nothing is cached and keeps the delegate until
        /// IsReadOnlyExpression is reassigned. IsInternalFunction and IsLockedFunction work the
        /// same way.
        /// </summary>
        public FlagHandler IsReadOnlyFunction { get { return _IsReadOnlyFunction ?? (_IsReadOnlyFunction = _IsReadOnlyExpression.Compile()); } }

        public bool IsIsReadOnlyExpressionChanged { get { return _IsIsReadOnlyExpressionChanged; } }

        public bool IsInternal
        {
            get
            {
                return _IsInternal;
            }

            set
            {
                SetValue(out _IsIsInternalChanged, out _IsInternal, value);
            }
        }

        public bool IsIsInternalChanged { get { return _IsIsInternalChanged; } }

        public Expression<FlagHandler> IsInternalExpression
        {
            get
            {
                return _IsInternalExpression;
            }

            set
            {
                // Follows the same pattern as IsReadOnlyExpression: the internal delegate is
                // dropped and recompiled lazily.
                SetValue(out _IsIsInternalExpressionChanged, out _IsInternalFunction, out _IsInternalExpression, value);
            }
        }

        public FlagHandler IsInternalFunction { get { return _IsInternalFunction ?? (_IsInternalFunction = _IsInternalExpression.Compile()); } }

        public bool IsIsInternalExpressionChanged { get { return _IsIsInternalExpressionChanged; } }

        public bool IsLocked
        {
            get
            {
                return _IsLocked;
            }

            set
            {
                SetValue(out _IsIsLockedChanged, out _IsLocked, value);
            }
        }

        public bool IsIsLockedChanged { get { return _IsIsLockedChanged; } }

        public Expression<FlagHandler> IsLockedExpression
        {
            get
            {
                return _IsLockedExpression;
            }

            set
            {
                // Dropping the locked delegate here means IsLockedFunction recompiles on its next
                // read.
                SetValue(out _IsIsLockedExpressionChanged, out _IsLockedFunction, out _IsLockedExpression, value);
            }
        }

        public FlagHandler IsLockedFunction { get { return _IsLockedFunction ?? (_IsLockedFunction = _IsLockedExpression.Compile()); } }

        public bool IsIsLockedExpressionChanged { get { return _IsIsLockedExpressionChanged; } }

        /// <summary>
        /// Uses the default expressions together with their precompiled delegates, so no
        /// compilation happens until an expression is reassigned.
        /// </summary>
        public PersistentSettingsItemMetadata(
            string description, string[] supportedValues,
            bool isReadOnly,
            bool isInternal,
            bool isLocked
            )
        {
            _Description = description;
            _SupportedValues = supportedValues;
            _IsReadOnly = isReadOnly;
            _IsReadOnlyExpression = DEFAULT_IS_READ_ONLY_EXPRESSION;
            _IsReadOnlyFunction = DEFAULT_IS_READ_ONLY_FUNCTION;
            _IsInternal = isInternal;
            _IsInternalExpression = DEFAULT_IS_INTERNAL_EXPRESSION;
            _IsInternalFunction = DEFAULT_IS_INTERNAL_FUNCTION;
            _IsLocked = isLocked;
            _IsLockedExpression = DEFAULT_IS_LOCKED_EXPRESSION;
            _IsLockedFunction = DEFAULT_IS_LOCKED_FUNCTION;
        }

        /// <summary>
        /// Takes caller expressions and leaves the delegate fields null. Each delegate is compiled
        /// the first time its function getter is read.
        /// </summary>
        public PersistentSettingsItemMetadata(
            string description, string[] supportedValues,
            bool isReadOnly, Expression<FlagHandler> isReadOnlyExpression,
            bool isInternal, Expression<FlagHandler> isInternalExpression,
            bool isLocked, Expression<FlagHandler> isLockedExpression
            )
        {
            _Description = description;
            _SupportedValues = supportedValues;
            _IsReadOnly = isReadOnly;
            _IsReadOnlyExpression = isReadOnlyExpression;
            _IsInternal = isInternal;
            _IsInternalExpression = isInternalExpression;
            _IsLocked = isLocked;
            _IsLockedExpression = isLockedExpression;
        }

        /// <summary>
        /// Function getters return these delegates as given, without checking them against the
        /// expressions, so each pair must match.
        /// </summary>
        public PersistentSettingsItemMetadata(
            string description, string[] supportedValues,
            bool isReadOnly, Expression<FlagHandler> isReadOnlyExpression, FlagHandler isReadOnlyFunction,
            bool isInternal, Expression<FlagHandler> isInternalExpression, FlagHandler isInternalFunction,
            bool isLocked, Expression<FlagHandler> isLockedExpression, FlagHandler isLockedFunction
            )
        {
            _Description = description;
            _SupportedValues = supportedValues;
            _IsReadOnly = isReadOnly;
            _IsReadOnlyExpression = isReadOnlyExpression;
            _IsReadOnlyFunction = isReadOnlyFunction;
            _IsInternal = isInternal;
            _IsInternalExpression = isInternalExpression;
            _IsInternalFunction = isInternalFunction;
            _IsLocked = isLocked;
            _IsLockedExpression = isLockedExpression;
            _IsLockedFunction = isLockedFunction;
        }

        /// <summary>
        /// Each flag expression is rebuilt from a Serialize.Linq JSON node tree. The delegates stay
        /// null and compile lazily.
        /// </summary>
        public PersistentSettingsItemMetadata(
            string description, string[] supportedValues,
            bool isReadOnly, string isReadOnlyExpression,
            bool isInternal, string isInternalExpression,
            bool isLocked, string isLockedExpression)
        {
            var serializer = new JsonSerializer();
            _Description = description;
            _SupportedValues = supportedValues;
            _IsReadOnly = isReadOnly;
            _IsReadOnlyExpression = serializer.Deserialize<ExpressionNode>(isReadOnlyExpression).ToExpression<FlagHandler>();
            _IsInternal = isInternal;
            _IsInternalExpression = serializer.Deserialize<ExpressionNode>(isInternalExpression).ToExpression<FlagHandler>();
            _IsLocked = isLocked;
            _IsLockedExpression = serializer.Deserialize<ExpressionNode>(isLockedExpression).ToExpression<FlagHandler>();
        }

        /// <summary>
        /// Optional arguments left at default have no value and keep the current field value. Every
        /// field is still reassigned through its setter, though, so all five value changed flags
        /// become true on each call, while the expression flags are untouched.
        /// </summary>
        public void Update(
            Optional<string> description = default(Optional<string>),
            Optional<string[]> supportedValues = default(Optional<string[]>),
            Optional<bool> isReadOnly = default(Optional<bool>),
            Optional<bool> isInternal = default(Optional<bool>),
            Optional<bool> isLocked = default(Optional<bool>)
            )
        {
            // For example, Update(isLocked: true) sets IsLocked to true and rewrites Description,
            // SupportedValues, IsReadOnly and IsInternal with their own values, raising their
            // changed flags as well.
            Description = description.HasValue ? description.Value : Description;
            SupportedValues = supportedValues.HasValue ? supportedValues.Value : SupportedValues;
            IsReadOnly = isReadOnly.HasValue ? isReadOnly.Value : IsReadOnly;
            IsInternal = isInternal.HasValue ? isInternal.Value : IsInternal;
            IsLocked = isLocked.HasValue ? isLocked.Value : IsLocked;
        }

        internal void Update(SettingsBaseItemMetadata metadata)
        {
            // Passes all five snapshot values, converted implicitly to Optional, to overwrite the
            // stored description, supported values and flags. A snapshot built by
            // AsSettingsBaseItemMetadata carries computed flags, so this stores computed values as
            // plain ones.
            Update(metadata.Description, metadata.SupportedValues, metadata.IsReadOnly, metadata.IsInternal, metadata.IsLocked);
        }
    }
}
