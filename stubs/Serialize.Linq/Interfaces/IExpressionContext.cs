// Stand-in for the Serialize.Linq package (not served by NuGet): expression trees as WCF data contracts.
using System;
using System.Linq.Expressions;
using Serialize.Linq.Nodes;

namespace Serialize.Linq.Interfaces
{
    /// <summary>
    ///     Resolves the types and parameters of a tree being rebuilt from its nodes.
    /// </summary>
    public interface IExpressionContext
    {
        Type ResolveType(string typeName);

        ParameterExpression GetParameterExpression(ParameterExpressionNode node);
    }
}
