/*
 * Holds one persistent settings value, an expression that computes the effective value, an
 * expression that validates a value, and the item's metadata. Each expression is paired with a
 * compiled delegate that is created lazily, cached, and dropped whenever a new expression is
 * assigned. Setters raise changed flags through ManagePropertyChanged, while constructors write
 * fields directly and leave the flags false. Constructors take default handlers, caller
 * expressions, expressions with matching delegates, or Serialize.Linq JSON strings.
 * AsSettingsBaseItemMetadata turns the stored metadata into a snapshot whose flags are computed
 * against a given aggregated settings context.
 */
using System.Linq.Expressions;
using Torritix.Obviria.FrameworkCore;
using RalveZa.Contract.Settings;
using Serialize.Linq.Nodes;
using Serialize.Linq.Serializers;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal class PersistentSettingsItem : ManagePropertyChanged
    {
        /// <summary>
        /// The default value handler reads Value of the context's item. The expression and delegate
        /// forms are kept side by side so the defaults need no compilation.
        /// </summary>
        public static readonly Expression<ValueHandler> DEFAULT_VALUE_EXPRESSION = context => context.Item.Value;
        public static readonly ValueHandler DEFAULT_VALUE_FUNCTION = context => context.Item.Value;
        /// <summary>
        /// Default validation returns a null bool? for any value.
        /// </summary>
        public static readonly Expression<ValidationHandler> DEFAULT_IS_VALID_EXPRESSION = value => default(bool?);
        public static readonly ValidationHandler DEFAULT_IS_VALID_FUNCTION = value => default(bool?);

        private SettingsName _Name;
        private object _Value;
        private bool _IsValueChanged;
        private Expression<ValueHandler> _ValueExpression;
        private ValueHandler _ValueFunction;
        private bool _IsValueExpressionChanged;
        private Expression<ValidationHandler> _IsValidExpression;
        private ValidationHandler _IsValidFunction;
        private bool _IsIsValidExpressionChanged;

        public SettingsName Name { get { return _Name; } protected set { _Name = value; } }

        public object Value
        {
            get
            {
                return _Value;
            }

            set
            {
                SetValue(out _IsValueChanged, out _Value, value);
            }
        }

        public bool IsValueChanged { get { return _IsValueChanged; } }

        public Expression<ValueHandler> ValueExpression
        {
            get
            {
                return _ValueExpression;
            }

            set
            {
                // Assigning an expression also clears ValueFunction's cache, so even reassigning
                // the same expression forces a recompile on the next read.
                SetValue(out _IsValueExpressionChanged, out _ValueFunction, out _ValueExpression, value);
            }
        }

        /// <summary>
        /// Compiles ValueExpression on first read when no delegate is cached, then reuses it until
        /// the expression is reassigned.
        /// </summary>
        public ValueHandler ValueFunction { get { return _ValueFunction ?? (_ValueFunction = _ValueExpression.Compile()); } }

        public bool IsValueExpressionChanged { get { return _IsValueExpressionChanged; } }

        public Expression<ValidationHandler> IsValidExpression
        {
            get
            {
                return _IsValidExpression;
            }

            set
            {
                SetValue(out _IsIsValidExpressionChanged, out _IsValidFunction, out _IsValidExpression, value);
            }
        }

        /// <summary>
        /// Uses the same lazy compile-and-cache scheme as ValueFunction, applied to the validation
        /// expression.
        /// </summary>
        public ValidationHandler IsValidFunction { get { return _IsValidFunction ?? (_IsValidFunction = _IsValidExpression.Compile()); } }

        public bool IsIsValidExpressionChanged { get { return _IsIsValidExpressionChanged; } }

        public PersistentSettingsItemMetadata Metadata { get; private set; }

        public PersistentSettingsItem(SettingsName name, object value, PersistentSettingsItemMetadata metadata)
        {
            _Name = name;
            _Value = value;
            _ValueExpression = DEFAULT_VALUE_EXPRESSION;
            _ValueFunction = DEFAULT_VALUE_FUNCTION;
            _IsValidExpression = DEFAULT_IS_VALID_EXPRESSION;
            _IsValidFunction = DEFAULT_IS_VALID_FUNCTION;
            Metadata = metadata;
        }

        /// <summary>
        /// Both function fields stay null here, so each is compiled from its expression on first
        /// access.
        /// </summary>
        public PersistentSettingsItem(
            SettingsName name, object value,
            Expression<ValueHandler> valueExpression, Expression<ValidationHandler> isValidExpression,
            PersistentSettingsItemMetadata metadata)
        {
            _Name = name;
            _Value = value;
            _ValueExpression = valueExpression;
            _IsValidExpression = isValidExpression;
            Metadata = metadata;
        }

        /// <summary>
        /// ValueFunction and IsValidFunction return these delegates as given, without checking them
        /// against the expressions, so callers must pass matching pairs.
        /// </summary>
        public PersistentSettingsItem(
            SettingsName name, object value,
            Expression<ValueHandler> valueExpression, ValueHandler valueFunction,
            Expression<ValidationHandler> isValidExpression, ValidationHandler isValidFunction,
            PersistentSettingsItemMetadata metadata)
        {
            _Name = name;
            _Value = value;
            _ValueExpression = valueExpression;
            _ValueFunction = valueFunction;
            _IsValidExpression = isValidExpression;
            _IsValidFunction = isValidFunction;
            Metadata = metadata;
        }

        /// <summary>
        /// Rebuilds both expressions from Serialize.Linq JSON node trees. The delegates stay null
        /// and compile lazily on first use.
        /// </summary>
        public PersistentSettingsItem(SettingsName name, object value, string valueExpression, string isValidExpression, PersistentSettingsItemMetadata metadata)
        {
            var serializer = new JsonSerializer();
            _Name = name;
            _Value = value;
            _ValueExpression = serializer.Deserialize<ExpressionNode>(valueExpression).ToExpression<ValueHandler>();
            _IsValidExpression = serializer.Deserialize<ExpressionNode>(isValidExpression).ToExpression<ValidationHandler>();
            Metadata = metadata;
        }

        internal SettingsBaseItemMetadata AsSettingsBaseItemMetadata(IAggregatedSettings aggregatedSettings)
        {
            // The context wraps the aggregated settings and this item. The three flag functions
            // run against it in the order read-only, internal, locked, while description and
            // supported values are copied as stored.
            var context = new SettingsModifierContext(aggregatedSettings, this);
            return new SettingsBaseItemMetadata(Metadata.Description, Metadata.SupportedValues, Metadata.IsReadOnlyFunction.Invoke(context), Metadata.IsInternalFunction.Invoke(context), Metadata.IsLockedFunction.Invoke(context));
        }
    }
}
