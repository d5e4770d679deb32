// Stand-in for the Serialize.Linq package (not served by NuGet): expression trees as WCF data contracts.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Serialize.Linq.Interfaces;
using Serialize.Linq.Nodes;

namespace Serialize.Linq
{
    /// <summary>
    ///     The default context: types by assembly-qualified name, one parameter per name and type.
    /// </summary>
    public class ExpressionContext : IExpressionContext
    {
        readonly Dictionary<string, ParameterExpression> _Parameters = new Dictionary<string, ParameterExpression>();

        public virtual Type ResolveType(string typeName)
        {
            return Type.GetType(typeName, true);
        }

        public ParameterExpression GetParameterExpression(ParameterExpressionNode node)
        {
            string key = node.Name + "|" + node.Type;
            if (!_Parameters.TryGetValue(key, out ParameterExpression parameter))
            {
                _Parameters.Add(key, parameter = Expression.Parameter(ResolveType(node.Type), node.Name));
            }

            return parameter;
        }
    }
}
