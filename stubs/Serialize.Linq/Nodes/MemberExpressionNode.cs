// Stand-in for the Serialize.Linq package (not served by NuGet): expression trees as WCF data contracts.
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using Serialize.Linq.Interfaces;

namespace Serialize.Linq.Nodes
{
    [DataContract]
    public class MemberExpressionNode : ExpressionNode
    {
        [DataMember]
        public ExpressionNode Expression { get; set; }

        [DataMember]
        public string DeclaringType { get; set; }

        [DataMember]
        public string MemberName { get; set; }

        public MemberExpressionNode(MemberExpression expression) : base(expression)
        {
            Expression = Create(expression.Expression);
            DeclaringType = expression.Member.DeclaringType.AssemblyQualifiedName;
            MemberName = expression.Member.Name;
        }

        public override System.Linq.Expressions.Expression ToExpression(IExpressionContext context)
        {
            MemberInfo member = context.ResolveType(DeclaringType).GetMember(MemberName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).First();

            return System.Linq.Expressions.Expression.MakeMemberAccess(Expression?.ToExpression(context), member);
        }
    }
}
