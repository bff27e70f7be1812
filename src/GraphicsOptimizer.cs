/*
 * Chooses a graphics quality tier and applies it through QualitySettings. Set reads the saved
 * QualityLevel, casts it to Performance and, only when it is Auto, runs DetectHardware.
 * DetectHardware grades system memory, video memory and screen size from 0 to 2 each, takes the
 * lowest grade, and then forces Low for too few cores or a single-threaded GPU. SetQuality then
 * calls the matching SetX method. Each SetX logs, writes its tier back into
 * SettingsData.QualityLevel, and sets the texture limit, anisotropic filtering and
 * isLimitSkinnedMeshes. AA switches antialiasing separately.
 */
using UnityEngine;

    /// <summary>
    /// This class detects the hardware capabilities and self adjusts the level of 
    /// quality, it also has the capabilities to detect what kind of hardware 
    /// you are using and adjust accordingly.
    /// </summary>
	public class GraphicsOptimizer : Singleton<GraphicsOptimizer> 
	{
        /// <summary>
        /// The numeric values are the integers stored in SettingsData.QualityLevel, and Auto (-1)
        /// asks for detection. Detection tops out at High (2), because each graded factor is at
        /// most 2, so VeryHigh and Ultra come only from a saved setting.
        /// </summary>
        public enum Performance
        {
            Auto = -1,
            Ultra = 4,
            VeryHigh = 3,
            High = 2,
            Medium = 1,
            Low = 0
        }
        private const string Class = "GraphisOptimizer ";
        public Performance PerformanceLevel = Performance.Auto;
        
        //Graphics options
        [HideInInspector]
        public bool isLimitSkinnedMeshes = false;

        [HideInInspector]
        public bool isBloom = false;

        [HideInInspector]
        public bool isSSAO = false;

        //Minimum requirements with performance discount
        public int SystemMemoryRecommended = 512;
        /// <summary>
        /// Memory values are in MB, and the screen value is the longer screen side in pixels;
        /// DetectHardware grades the hardware against these numbers.
        /// </summary>
        public int VideoMemoryRecommened = 128;
        public int ScreenSizeRecommended = 1024;
        public int ProcessorCoresRecommended = 2;

        //Hardware detection options
        [HideInInspector]
        public int VideoMemory = 0;
        [HideInInspector]
        public int SystemMemory = 0;
        [HideInInspector]
        public int MaxSreenSide = 0;
        [HideInInspector]
        public int ProcessorCores;
        [HideInInspector]
        public bool hasMutithreadedGPU = false;
        /// <summary>
        /// Each of these grades is 0, 1 or 2, and their minimum becomes the detected tier.
        /// </summary>
        private int VideoMemoryLevel;
        private int SystemMemoryLevel;
        private int ScreenSizeLevel;
        [HideInInspector]
        public bool hasLowMemory = false;
        


        /// <summary>
        /// Initialize
        /// </summary>
        void Start()
        {
            Set();
        }
        public  void Set()
        {
            // A saved value outside -1 to 4 matches no case in SetQuality, so no quality settings
            // are applied.
            PerformanceLevel = (Performance)PlayerBinaryDataManager.SettingsData.QualityLevel;
            if (PerformanceLevel == Performance.Auto)
                DetectHardware();
            SetQuality();
        }
    //We detect the hardware so we can give the user an automatic
    //level of graphics, since the shaders based graphics card 
    //do not necesary driectly coorelate with the amount of memory 
    //and the horse power we need so combine the checks below
    void DetectHardware()
    {
        // Detect video memory
        VideoMemory = SystemInfo.graphicsMemorySize;
        // Detect system memory
        SystemMemory = SystemInfo.systemMemorySize;
        // Detect screen resolution
        MaxSreenSide = Mathf.Max(Screen.width, Screen.height);
        // Detect CPU cores count (2+ recommended)
        ProcessorCores = SystemInfo.processorCount;
        // Detect graphics card multithreading capabilities
        hasMutithreadedGPU = SystemInfo.graphicsMultiThreaded;
        // Detect RAM capability to outpace HDD
        hasLowMemory = (SystemMemory < SystemMemoryRecommended / 2);
        Singleton<Dispather>.GetInstance().Logger.WriteLog(Class, "Cores count ",ProcessorCores);
        // Integer thresholds with the default of 512 MB: 512 - SystemMemory <= 16 means 496 MB or
        // more gives 2, otherwise 240 MB or more gives 1, and anything less gives 0.
        if (SystemMemoryRecommended - SystemMemory <= SystemMemoryRecommended / 32 )
        {
            SystemMemoryLevel = 2;
        } else if (SystemMemoryRecommended/2 - SystemMemory <= SystemMemoryRecommended / 32)
        {
            SystemMemoryLevel = 1;
        } else
        {
            SystemMemoryLevel = 0;
        }
        Singleton<Dispather>.GetInstance().Logger.WriteLog(Class, "System memory ", SystemMemory, "MB");

        // With the default of 128 MB, 128 / 32 = 4: 124 MB or more gives 2, otherwise 60 MB or
        // more gives 1, and anything less gives 0.
        if (VideoMemoryRecommened - VideoMemory <= VideoMemoryRecommened / 32)
        {
            VideoMemoryLevel = 2;
        }
        else if (VideoMemoryRecommened / 2 - VideoMemory <= VideoMemoryRecommened / 32)
        {
            VideoMemoryLevel = 1;
        }
        else
        {
            VideoMemoryLevel = 0;
        }
        Singleton<Dispather>.GetInstance().Logger.WriteLog(Class, "Video memory ", VideoMemory, "MB");
        if (hasMutithreadedGPU)
        {
            Singleton<Dispather>.GetInstance().Logger.WriteLog(Class, "Multithreaded GPU");
        } else
        {
            Singleton<Dispather>.GetInstance().Logger.WriteLog(Class, "Singlethreaded GPU");
        }

        // With the default of 1024, a longer side of 1024 px or more gives 2, 512 px or more gives
        // 1, and anything smaller gives 0.
        if (MaxSreenSide >= ScreenSizeRecommended)
        {
            Singleton<Dispather>.GetInstance().Logger.WriteLog(Class, "Screen size greater than 1024");
            ScreenSizeLevel = 2;
        } else if (MaxSreenSide >= ScreenSizeRecommended / 2)
        {
            Singleton<Dispather>.GetInstance().Logger.WriteLog(Class, "Screen size lower than 1024");
            ScreenSizeLevel = 1;
        } else
        {
            Singleton<Dispather>.GetInstance().Logger.WriteLog(Class, "Screen size lower than 512");
            ScreenSizeLevel = 0;
        }

        // These three checks only write logs. Each factor whose grade is at least as high as the
        // other two is logged, so a tie logs more than one, and none of them changes the result.
        if (SystemMemoryLevel >= VideoMemoryLevel && SystemMemoryLevel >= ScreenSizeLevel)
        {
            Singleton<Dispather>.GetInstance().Logger.WriteLog(Class, "System memory bound");
        }

        if (VideoMemoryLevel >= SystemMemoryLevel && VideoMemoryLevel >= ScreenSizeLevel)
        {
            Singleton<Dispather>.GetInstance().Logger.WriteLog(Class, "Video memory bound");
        }

        if (ScreenSizeLevel >= SystemMemoryLevel && ScreenSizeLevel >= VideoMemoryLevel)
        {
            Singleton<Dispather>.GetInstance().Logger.WriteLog(Class, "Screen size bound");
        }
        // The weakest factor decides. For example, grades of 2 for video memory, 1 for system
        // memory and 2 for screen give Medium.
        PerformanceLevel = (Performance)Mathf.Min(VideoMemoryLevel, SystemMemoryLevel, ScreenSizeLevel);
        // A reported core count of 0 skips this check; with the default of 2, a single core forces
        // Low.
        if ((ProcessorCores > 0) && (ProcessorCores < ProcessorCoresRecommended))
        {
            PerformanceLevel = Performance.Low;
        }


        // A GPU that isn't multithreaded forces Low, whatever the other grades were.
        if (!hasMutithreadedGPU)
        {
            PerformanceLevel = Performance.Low;
        }
    }

    /// <summary>
    /// There is no default case, so Auto or any unknown value leaves every quality setting
    /// unchanged.
    /// </summary>
    void SetQuality()
    {
      
        switch (PerformanceLevel)
        {

            case Performance.Ultra:
                SetUltra();
                break;

            case Performance.VeryHigh:
                SetVeryHigh();
                break;

            case Performance.High:
                SetHigh();
                break;

            case Performance.Medium:
                SetMedium();
                break;

            case Performance.Low:
                SetLow();
                break;

        }
    }

    //Here we set the quality according to the level we detected

    void SetUltra()
    {
        
        Singleton<Dispather>.GetInstance().Logger.WriteLog(Class,"Ultra");
        
        // Writing the tier back replaces Auto in the in-memory settings, so a later Set call
        // applies this tier without detecting the hardware again.
        PlayerBinaryDataManager.SettingsData.QualityLevel = (int)Performance.Ultra;
        // A texture limit of 0 uses full-resolution textures; Medium uses 1 and Low uses 2, each
        // step halving texture size.
        QualitySettings.masterTextureLimit = 0;
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;

        isLimitSkinnedMeshes = false;
    }

    void SetVeryHigh()
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog(Class, "Very high");
        PlayerBinaryDataManager.SettingsData.QualityLevel = (int)Performance.VeryHigh;
        QualitySettings.masterTextureLimit = 0;
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
        // VeryHigh is the only tier that switches antialiasing off; the other tiers keep whatever
        // AA last set.
        QualitySettings.antiAliasing = 0;
        isLimitSkinnedMeshes = false;
    }

    void SetHigh()
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog(Class, "High");
        PlayerBinaryDataManager.SettingsData.QualityLevel = (int)Performance.High;
        QualitySettings.masterTextureLimit = 0;
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;

        isLimitSkinnedMeshes = false;
    }

    void SetMedium()
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog(Class, "Medium");
        PlayerBinaryDataManager.SettingsData.QualityLevel = (int)Performance.Medium;

        QualitySettings.masterTextureLimit = 1;
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
        
        isLimitSkinnedMeshes = false;
    }

    void SetLow()
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog(Class, "Low");
        PlayerBinaryDataManager.SettingsData.QualityLevel = (int)Performance.Low;

        QualitySettings.masterTextureLimit = 2;
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
        
        // Low is the only tier that sets isLimitSkinnedMeshes to true.
        isLimitSkinnedMeshes = true;
    }

    public void AA(bool isOn)
    {
        // On means 4x multisampling and off means 0. Running Set again at VeryHigh resets this to
        // 0.
        QualitySettings.antiAliasing = isOn ? 4 : 0;
    }
}
