// Stand-in for the Serialize.Linq package (not served by NuGet): expression trees as WCF data contracts.
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using Serialize.Linq.Interfaces;

namespace Serialize.Linq.Nodes
{
    /// <summary>
    ///     A call of a non-generic method, found again by its declaring type, name and parameter types.
    /// </summary>
    [DataContract]
    public class MethodCallExpressionNode : ExpressionNode
    {
        [DataMember]
        public ExpressionNode Object { get; set; }

        [DataMember]
        public string DeclaringType { get; set; }

        [DataMember]
        public string MethodName { get; set; }

        [DataMember]
        public string[] ParameterTypes { get; set; }

        [DataMember]
        public ExpressionNode[] Arguments { get; set; }

        public MethodCallExpressionNode(MethodCallExpression expression) : base(expression)
        {
            Object = Create(expression.Object);
            DeclaringType = expression.Method.DeclaringType.AssemblyQualifiedName;
            MethodName = expression.Method.Name;
            ParameterTypes = expression.Method.GetParameters().Select(item => item.ParameterType.AssemblyQualifiedName).ToArray();
            Arguments = expression.Arguments.Select(Create).ToArray();
        }

        public override Expression ToExpression(IExpressionContext context)
        {
            MethodInfo method = context.ResolveType(DeclaringType).GetMethod(MethodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static, null, ParameterTypes.Select(context.ResolveType).ToArray(), null);

            return Expression.Call(Object?.ToExpression(context), method, Arguments.Select(item => item.ToExpression(context)));
        }
    }
}
