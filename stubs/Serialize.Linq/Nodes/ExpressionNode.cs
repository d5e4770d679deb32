// Stand-in for the Serialize.Linq package (not served by NuGet): expression trees as WCF data contracts.
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Serialize.Linq.Interfaces;

namespace Serialize.Linq.Nodes
{
    /// <summary>
    ///     A node of a serializable expression tree.
    /// </summary>
    [DataContract]
    [KnownType(typeof(LambdaExpressionNode))]
    [KnownType(typeof(ParameterExpressionNode))]
    [KnownType(typeof(ConstantExpressionNode))]
    [KnownType(typeof(MemberExpressionNode))]
    [KnownType(typeof(UnaryExpressionNode))]
    [KnownType(typeof(BinaryExpressionNode))]
    [KnownType(typeof(MethodCallExpressionNode))]
    public abstract class ExpressionNode
    {
        [DataMember]
        public ExpressionType NodeType { get; set; }

        [DataMember]
        public string Type { get; set; }

        protected ExpressionNode(Expression expression)
        {
            NodeType = expression.NodeType;
            Type = expression.Type.AssemblyQualifiedName;
        }

        public abstract Expression ToExpression(IExpressionContext context);

        public Expression<TDelegate> ToExpression<TDelegate>(IExpressionContext context = null)
        {
            var lambda = (LambdaExpression)ToExpression(context ?? new ExpressionContext());

            return Expression.Lambda<TDelegate>(lambda.Body, lambda.Parameters);
        }

        internal static ExpressionNode Create(Expression expression)
        {
            switch (expression)
            {
                case null:
                    return null;
                case LambdaExpression lambda:
                    return new LambdaExpressionNode(lambda);
                case ParameterExpression parameter:
                    return new ParameterExpressionNode(parameter);
                case ConstantExpression constant:
                    return new ConstantExpressionNode(constant.Type, constant.Value);
                case MemberExpression member when member.Expression is ConstantExpression closure:
                    return new ConstantExpressionNode(member.Type, Expression.Lambda(member).Compile().DynamicInvoke());
                case MemberExpression member:
                    return new MemberExpressionNode(member);
                case UnaryExpression unary:
                    return new UnaryExpressionNode(unary);
                case BinaryExpression binary:
                    return new BinaryExpressionNode(binary);
                case MethodCallExpression call:
                    return new MethodCallExpressionNode(call);
                default:
                    throw new NotSupportedException($"Expression node \"{expression.NodeType}\" cannot be serialized");
            }
        }
    }
}
