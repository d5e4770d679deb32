// Stand-in for the Serialize.Linq package (not served by NuGet): expression trees as WCF data contracts.
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Serialize.Linq.Interfaces;

namespace Serialize.Linq.Nodes
{
    [DataContract]
    public class ParameterExpressionNode : ExpressionNode
    {
        [DataMember]
        public string Name { get; set; }

        public ParameterExpressionNode(ParameterExpression expression) : base(expression)
        {
            Name = expression.Name;
        }

        public override Expression ToExpression(IExpressionContext context)
        {
            return context.GetParameterExpression(this);
        }
    }
}
