/*
 * Indexes the contract interfaces declared in this assembly, meaning interfaces that extend
 * IContract directly or through other interfaces. Callers can look one up by simple name, test
 * whether a type is one, or find the one an object implements. The static constructor builds the
 * index once, before any member runs, and nothing changes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Torritix.Obviria.FrameworkCore;
using Torritix.Obviria.FrameworkCore.ObjectExtension;

namespace RalveZa.Contract
{
    public static class ContractManager
    {
        private static readonly Dictionary<string, Type> _ContractMap;

        private static readonly HashSet<Type> _ContractTypeSet;

        static ContractManager()
        {
            // GetInterfaces lists every inherited interface, so indirect descendants of IContract
            // count too; IContract itself is left out because it does not list itself.
            var contractTypeList = Assembly.GetExecutingAssembly().GetTypes().Where(item => item.IsInterface && item.GetInterfaces().Any(subItem => subItem == typeof(IContract))).ToList();
            // Keys are simple names, so two contracts with the same name in different namespaces
            // make ToDictionary throw, and the type fails to initialize.
            _ContractMap = contractTypeList.ToDictionary(item => item.Name, item => item);
            _ContractTypeSet = contractTypeList.ToSet();
        }

        public static Type GetImplementedContract(IContract contract)
        {
            var contractList = contract.GetType().GetInterfaces().Where(item => item.IsInterface && item.GetInterfaces().Any(subItem => subItem == typeof(IContract))).ToList();
            // Exactly one contract is required; an object implementing none, or two such as IA and
            // IB, falls through to the exception.
            if (contractList.Count == 1)
            {
                return contractList[0];
            }

            throw new ArgumentException("Argument is expected to be an object implementing a single IContract inherited interface");
        }

        public static Type GetContract(string contractName)
        {
            // An unknown name gives null rather than an exception.
            return (_ContractMap.TryGetValue(contractName, out var contractType) == true) ? contractType : null;
        }

        public static bool Contains(Type contractType)
        {
            return _ContractTypeSet.Contains(contractType);
        }
    }
}
