// Stand-in for the Serialize.Linq package (not served by NuGet): expression trees as WCF data contracts.
using System.Linq.Expressions;
using Serialize.Linq.Nodes;

namespace Serialize.Linq.Extensions
{
    public static class ExpressionExtensions
    {
        public static ExpressionNode ToExpressionNode(this Expression expression)
        {
            return ExpressionNode.Create(expression);
        }
    }
}
