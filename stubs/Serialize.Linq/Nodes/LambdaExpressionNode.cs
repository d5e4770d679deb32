// Stand-in for the Serialize.Linq package (not served by NuGet): expression trees as WCF data contracts.
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Serialize.Linq.Interfaces;

namespace Serialize.Linq.Nodes
{
    [DataContract]
    public class LambdaExpressionNode : ExpressionNode
    {
        [DataMember]
        public ExpressionNode Body { get; set; }

        [DataMember]
        public ParameterExpressionNode[] Parameters { get; set; }

        public LambdaExpressionNode(LambdaExpression expression) : base(expression)
        {
            Body = Create(expression.Body);
            Parameters = expression.Parameters.Select(item => new ParameterExpressionNode(item)).ToArray();
        }

        public override Expression ToExpression(IExpressionContext context)
        {
            return Expression.Lambda(context.ResolveType(Type), Body.ToExpression(context), Parameters.Select(context.GetParameterExpression));
        }
    }
}
