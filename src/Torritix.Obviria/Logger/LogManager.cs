/*
 * Static entry point that hands out Log wrappers over log4net loggers and sets up or clears the
 * log4net repository tied to an assembly.
 */
using Torritix.Obviria.Logger.Appender;
using log4net;
using log4net.Repository.Hierarchy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace Torritix.Obviria.Logger
{
    public static class LogManager
    {

        public static ILog GetLogger(Type type)
        {

            // The repository is chosen by the assembly that called this method.
            return new Log(log4net.LogManager.GetLogger(Assembly.GetCallingAssembly(), type));

        }

        public static ILog GetLogger(Assembly repositoryAssembly, Type type)
        {

            return new Log(log4net.LogManager.GetLogger(repositoryAssembly, type));

        }

        public static void ResetConfiguration(Assembly assembly)
        {

            ((Hierarchy) log4net.LogManager.GetRepository(assembly)).ResetConfiguration();

        }

        public static void Configure(Assembly assembly, params LogAppender[] logAppenderArray)
        {

            var repository = (Hierarchy) log4net.LogManager.GetRepository(assembly);

            // With the root level at All, the logger hierarchy passes every event on, and the
            // appenders' filters decide what is written.
            repository.Root.Level = log4net.Core.Level.All;

            var baseAppenderList = new List<log4net.Appender.IAppender>();

            foreach (LogAppender logAppender in logAppenderArray)
            {

                baseAppenderList.Add(logAppender.BaseAppender);

                // Each appender is activated before BasicConfigurator attaches the whole set to
                // the root logger.
                logAppender.OnLoad();

            }

            log4net.Config.BasicConfigurator.Configure(repository, baseAppenderList.ToArray());

        }

    }

}
