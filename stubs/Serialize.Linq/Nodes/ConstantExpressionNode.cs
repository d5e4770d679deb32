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

        public override Expression ToExpression(IExpressionContext context)
        {
            return Expression.Constant(Value, context.ResolveType(Type));
        }
    }
}
