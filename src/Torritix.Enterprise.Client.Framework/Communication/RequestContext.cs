/*
 * Holds the request context of the current thread and lets code install one for a scope. Each
 * Create variant swaps in an external, internal or empty context and returns a handle whose
 * disposal restores the previous context, so scopes nest and must be disposed in reverse order.
 * Callers read the context through IsExternal, IsInternal or IsUndefined.
 */
using System;
using System.Security.Principal;
using Torritix.Obviria.FrameworkCore;
using RalveZa.Contract;

namespace Torritix.Enterprise.Client.Framework.Communication
{
    public static class RequestContext
    {
        /// <summary>
        /// Because the field is ThreadStatic, each thread sees only the context it installed
        /// itself, and a new thread starts undefined.
        /// </summary>
        [ThreadStatic]
        private static IRequestContext _Current;

        public static Boolean IsUndefined()
        {
            return (_Current == null);
        }

        public static Boolean IsExternal(out ExternalRequestContext context)
        {
            if (_Current is ExternalRequestContext)
            {
                context = (ExternalRequestContext)_Current;
                return true;
            }

            context = null;
            return false;
        }

        public static Boolean IsInternal(out InternalRequestContext context)
        {
            if (_Current is InternalRequestContext)
            {
                context = (InternalRequestContext)_Current;
                return true;
            }

            context = null;
            return false;
        }

        internal static IDisposable Create(RalveZa.Contract.ClientInfo clientInfo)
        {
            IRequestContext current = _Current;
            _Current = new ExternalRequestContext(clientInfo);

            return Disposable.Create(() =>
            {
                _Current = current;
            });
        }

        internal static IDisposable Create(Type contractType)
        {
            IRequestContext current = _Current;
            _Current = new InternalRequestContext(contractType);

            return Disposable.Create(() =>
            {
                _Current = current;
            });
        }

        /// <summary>
        /// Clears the context for the scope, which makes IsUndefined true and lets
        /// ClientPermission.Demand pass.
        /// </summary>
        internal static IDisposable Create()
        {
            IRequestContext current = _Current;
            _Current = null;

            return Disposable.Create(() =>
            {
                _Current = current;
            });
        }
    }
}
