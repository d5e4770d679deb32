// Stand-in for the Serialize.Linq package (not served by NuGet): expression trees as WCF data contracts.
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Serialize.Linq.Interfaces;

namespace Serialize.Linq.Nodes
{
    [DataContract]
    public class BinaryExpressionNode : ExpressionNode
    {
        [DataMember]
        public ExpressionNode Left { get; set; }

        [DataMember]
        public ExpressionNode Right { get; set; }

        public BinaryExpressionNode(BinaryExpression expression) : base(expression)
        {
            Left = Create(expression.Left);
            Right = Create(expression.Right);
        }

        public override Expression ToExpression(IExpressionContext context)
        {
            return Expression.MakeBinary(NodeType, Left.ToExpression(context), Right.ToExpression(context));
        }
    }
}
