using System;
using System.Collections.Generic;
using RalveZa.Plugin.DiscreteGraphicsPlugin.ATI;
using RalveZa.Plugin.DiscreteGraphicsPlugin.Nvidia;

namespace RalveZa.Plugin.DiscreteGraphicsPlugin
{
    /// <summary>
    /// Manager the Discrete Graphics
    /// </summary>
    internal class DiscreteGraphicManager
    {
        /// <summary>
        /// A lazy create instance of AtiSdkWrapper class
        /// </summary>
        private IAtiSdkWrapper _AtiSdkWrapper
        {
            get
            {
                // Created on first access and then reused, so every AtiGraphic shares one wrapper.
                return _AtiSdkWrapperInstance ?? (_AtiSdkWrapperInstance = new AtiSdkWrapper());
            }
        }

        private IAtiSdkWrapper _AtiSdkWrapperInstance;

        /// <summary>
        /// A lazy create instance of NvidiaSdkWrapper class
        /// </summary>
        private INvidiaSdkWrapper _NvidiaSdkWrapper
        {
            get
            {
                // Created on first access and then reused. The first access runs the
                // NvidiaSdkWrapper static constructor, which can throw, and nothing in Initialize
                // catches that.
                return _NvidiaSdkWrapperInstance ?? (_NvidiaSdkWrapperInstance = new NvidiaSdkWrapper());
            }
        }

        private INvidiaSdkWrapper _NvidiaSdkWrapperInstance;

        /// <summary>
        /// A flag to indicate if ATI Graphics is initialized
        /// </summary>
        private bool _IsAtiGraphicsInitialized;

        /// <summary>
        /// A flag to indicate if Nvidia Graphics is initialized
        /// </summary>
        private bool _IsNvidiaGraphicsInitialized;

        /// <summary>
        /// Initialize Ati and Nvidia Graphics
        /// </summary>
        /// <returns></returns>
        public bool Initialize()
        {
            // If either vendor already succeeded, neither is run again. A vendor that failed
            // earlier is therefore not retried, and adapters are not added twice.
            if (_IsAtiGraphicsInitialized || _IsNvidiaGraphicsInitialized)
            {
                return true;
            }
            // ATI adapters are added first, so they take the lowest list positions and Nvidia
            // adapters follow. ProxySettings walks them in that order.
            _IsAtiGraphicsInitialized = InitializeAtiGraphics();
            _IsNvidiaGraphicsInitialized = InitializeNvidiaGraphics();
            // True when at least one vendor reported one or more adapters.
            return _IsAtiGraphicsInitialized || _IsNvidiaGraphicsInitialized;
        }

        /// <summary>
        /// UnInitialize Ati and Nvidia Graphics
        /// </summary>
        /// <returns></returns>
        public bool UnInitialize()
        {
            if (_IsAtiGraphicsInitialized)
            {
                // If the native uninitialize fails, the flag stays set. That vendor's adapters
                // then stay listed and the result is false.
                _IsAtiGraphicsInitialized = !UnInitializeAtiGraphics();
                if (_IsAtiGraphicsInitialized == false)
                {
                    _IDiscreteGraphicList.RemoveAll(q => q.GetGraphicType() == GraphicType.Ati);
                }
            }
            if (_IsNvidiaGraphicsInitialized)
            {
                _IsNvidiaGraphicsInitialized = !UnInitializeNvidiaGraphics();
                if (_IsNvidiaGraphicsInitialized == false)
                {
                    _IDiscreteGraphicList.RemoveAll(q => q.GetGraphicType() == GraphicType.Nvidia);
                }
            }
            return !_IsAtiGraphicsInitialized && !_IsNvidiaGraphicsInitialized;
        }

        /// <summary>
        /// List of discrete graphics
        /// </summary>
        private List<IDiscreteGraphic> _IDiscreteGraphicList = new List<IDiscreteGraphic>();

        /// <summary>
        /// Get discrete graphic cards
        /// </summary>
        /// <returns></returns>
        public int GetGraphicCount()
        {
            return _IDiscreteGraphicList.Count;
        }

        /// <summary>
        /// Get Discrete graphic
        /// </summary>
        /// <param name="graphicIndex"></param>
        /// <returns></returns>
        public IDiscreteGraphic GetDiscreteGraphic(int graphicIndex)
        {
            // Negative indices are not checked here. They reach the list indexer, which throws
            // ArgumentOutOfRangeException.
            if (graphicIndex >= _IDiscreteGraphicList.Count)
            {
                throw new IndexOutOfRangeException();
            }
            return _IDiscreteGraphicList[graphicIndex];
        }

        /// <summary>
        /// Initialize Ati Graphics
        /// </summary>
        /// <returns></returns>
        private bool InitializeAtiGraphics()
        {
            if (_AtiSdkWrapper.Initialize() == false)
            {
                return false;
            }
            int adapterCount = _AtiSdkWrapper.GetGraphicCount();
            for (int index = 0; index < adapterCount; index++)
            {
                _IDiscreteGraphicList.Add(new AtiGraphic(index, _AtiSdkWrapper));
            }
            // An SDK that initializes but reports zero adapters counts as not initialized.
            return adapterCount > 0;
        }

        /// <summary>
        /// Initialize Nvidia Graphics
        /// </summary>
        /// <returns></returns>
        private bool InitializeNvidiaGraphics()
        {
            if (_NvidiaSdkWrapper.Initialize() == false)
            {
                return false;
            }
            int adapterCount = _NvidiaSdkWrapper.GetGraphicCount();
            for (int index = 0; index < adapterCount; index++)
            {
                _IDiscreteGraphicList.Add(new NvidiaGraphic(index, _NvidiaSdkWrapper));
            }
            return adapterCount > 0;
        }

        /// <summary>
        /// UnInitialize ATI Graphics
        /// </summary>
        /// <returns></returns>
        private bool UnInitializeAtiGraphics()
        {
            return _AtiSdkWrapper.UnInitialize();
        }

        /// <summary>
        /// UnInitialize Nvidia Graphics
        /// </summary>
        /// <returns></returns>
        private bool UnInitializeNvidiaGraphics()
        {
            return _NvidiaSdkWrapper.UnInitialize();
        }
    }
}
