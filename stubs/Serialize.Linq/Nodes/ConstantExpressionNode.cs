// Stand-in for the Serialize.Linq package (not served by NuGet): expression trees as WCF data contracts.
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Serialize.Linq.Interfaces;

namespace Serialize.Linq.Nodes
{
    /// <summary>
    ///     A constant, or the value a captured variable held when the tree was serialized.
    /// </summary>
    [DataContract]
    public class ConstantExpressionNode : ExpressionNode
    {
        [DataMember]
        public object Value { get; set; }

        public ConstantExpressionNode(Type type, object value) : base(Expression.Constant(value, type))
        {
            Value = value;
        }

        /// <remarks>JSON gives numbers back as the smallest type that holds them, and enums as numbers.</remarks>
        public override Expression ToExpression(IExpressionContext context)
        {
            Type type = context.ResolveType(Type);
            Type valueType = Nullable.GetUnderlyingType(type) ?? type;
            object value = (Value == null || type.IsInstanceOfType(Value)) ? Value
                : valueType.IsEnum ? Enum.ToObject(valueType, Value) : Convert.ChangeType(Value, valueType);

            return Expression.Constant(value, type);
        }
    }
}
