// Stand-in for the Serialize.Linq package (not served by NuGet): expression trees as WCF data contracts.
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Serialize.Linq.Interfaces;

namespace Serialize.Linq.Nodes
{
    [DataContract]
    public class UnaryExpressionNode : ExpressionNode
    {
        [DataMember]
        public ExpressionNode Operand { get; set; }

        public UnaryExpressionNode(UnaryExpression expression) : base(expression)
        {
            Operand = Create(expression.Operand);
        }

        public override Expression ToExpression(IExpressionContext context)
        {
            return Expression.MakeUnary(NodeType, Operand.ToExpression(context), context.ResolveType(Type));
        }
    }
}
