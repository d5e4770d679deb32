// Stands in for the WMI host (WmiPrvSE.exe): loads a WMI.NET provider assembly as WMI would and does what a WMI client
// asks of it, no more:
//   WmiHost PROVIDER.dll enum CLASS                      enumerates the instances ([ManagementEnumerator])
//   WmiHost PROVIDER.dll get CLASS KEY                   binds one instance by its key ([ManagementBind])
//   WmiHost PROVIDER.dll call CLASS KEY METHOD ARG...    runs a method of an instance ([ManagementTask]), prints its out values
using System;
using System.Collections;
using System.Linq;
using System.Management.Instrumentation;
using System.Reflection;

static class WmiHost
{
    static int Main(string[] args)
    {
        Assembly provider = Assembly.LoadFrom(args[0]);
        Type entity = provider.GetTypes().Single(type => type.GetCustomAttribute<ManagementEntityAttribute>()?.Name == args[2]);
        Console.WriteLine($"{provider.GetCustomAttribute<WmiConfigurationAttribute>()?.Scope}:{args[2]}");

        switch (args[1])
        {
            case "enum":
                MethodInfo enumerator = entity.GetMethods().Single(method => method.IsDefined(typeof(ManagementEnumeratorAttribute)));
                foreach (object instance in (IEnumerable)enumerator.Invoke(null, null))
                {
                    Print(instance);
                }
                return 0;

            case "get":
                Print(Bind(entity, args[3]));
                return 0;

            case "call":
                object target = Bind(entity, args[3]);
                MethodInfo task = entity.GetMethods().Single(method => method.IsDefined(typeof(ManagementTaskAttribute)) && method.Name == args[4]);
                ParameterInfo[] parameters = task.GetParameters();
                object[] values = parameters.Select((parameter, index) => parameter.IsOut ? null : Convert.ChangeType(args[5 + index], parameter.ParameterType)).ToArray();
                task.Invoke(target, values);
                foreach (ParameterInfo parameter in parameters.Where(parameter => parameter.IsOut))
                {
                    Console.WriteLine($"  {parameter.Name} = {values[parameter.Position]}");
                }
                return 0;
        }

        return 1;
    }

    static object Bind(Type entity, string key)
    {
        ConstructorInfo bind = entity.GetConstructors().Single(constructor => constructor.IsDefined(typeof(ManagementBindAttribute)));
        try
        {
            return bind.Invoke(new object[] {key});
        }
        catch (TargetInvocationException e) when (e.InnerException is InstanceNotFoundException)
        {
            throw e.InnerException;
        }
    }

    static void Print(object instance)
    {
        Console.WriteLine("instance of " + instance.GetType().GetCustomAttribute<ManagementEntityAttribute>().Name);
        foreach (FieldInfo field in instance.GetType().GetFields().Where(field => field.IsDefined(typeof(ManagementProbeAttribute))))
        {
            object value = field.GetValue(instance);
            Console.WriteLine($"  {field.Name} = {(value is string[] list ? "{" + string.Join(", ", list) + "}" : value)}");
        }
    }
}
