/*
 * Tunable settings for rebirth, ads, game speed, auto-correct, deltas, lives and level tables.
 * Most numeric settings are properties over private fields whose getters treat zero (null for the
 * check points) as unset. On that first read the getter stores a default into the field and
 * returns it. A zero can therefore never be read back, while negative values pass through
 * unchanged. GameConfig derives from this class.
 */
using System;


[Serializable]
public class RemoteConfig
{
    public RebornType rebornType;

    /// <summary>
    /// Zero reads as 1: after rebornLiveCost = 0, the next get stores and returns 1.
    /// </summary>
    public int rebornLiveCost
    {
        get
        {
            if (_rebornLiveCost == 0)
            {
                _rebornLiveCost = 1;
            }

            return _rebornLiveCost;
        }
        set
        {
            if (value != _rebornLiveCost)
            {
                _rebornLiveCost = value;
            }
        }
    }
    private int _rebornLiveCost;
    /// <summary>
    /// Same zero-to-1 rule; the field starts at zero, so a fresh instance reads 1.
    /// </summary>
    public int rebornLiveCostScale
    {
        get
        {
            if (_rebornLiveCostScale == 0)
            {
                _rebornLiveCostScale = 1;
            }

            return _rebornLiveCostScale;
        }
        set
        {
            if (value != _rebornLiveCostScale)
            {
                _rebornLiveCostScale = value;
            }
        }
    }
    private int _rebornLiveCostScale;

    public int rebornCountOnlyAds
    {
        // A zero field yields 5, but the field starts at 3, so a fresh instance reads 3 and only
        // an explicit 0 becomes 5.
        get
        {
            if (_rebornCountOnlyAds == 0)
            {
                _rebornCountOnlyAds = 5;
            }

            return _rebornCountOnlyAds;
        }
        set
        {
            if (value != _rebornCountOnlyAds)
            {
                _rebornCountOnlyAds = value;
            }
        }
    }
    private int _rebornCountOnlyAds = 3;

    /// <summary>
    /// thời gian tối thiểu chơi để xuất hiện quảng cáo
    /// </summary>
    public int timePlayToShowAds
    {
        // Initial value and zero fallback are both 30, so a fresh instance and an assigned 0 both
        // read 30.
        get
        {
            if (_timePlayToShowAds == 0)
            {
                _timePlayToShowAds = 30;
            }

            return _timePlayToShowAds;
        }
        set
        {
            if (value != _timePlayToShowAds)
            {
                _timePlayToShowAds = value;
            }
        }
    }
    private int _timePlayToShowAds = 30;


    /// <summary>
    /// thời gian tối thiểu chơi để xuất hiện quảng cáo khi Reborn hoặc Replay
    /// </summary>
    public int timePlayReduceToShowAds
    {
        // Same pattern with 15 as both initial value and fallback.
        get
        {
            if (_timePlayReduceToShowAds == 0)
            {
                _timePlayReduceToShowAds = 15;
            }

            return _timePlayReduceToShowAds;
        }
        set
        {
            if (value != _timePlayReduceToShowAds)
            {
                _timePlayReduceToShowAds = value;
            }
        }
    }
    private int _timePlayReduceToShowAds = 15;




    /// <summary>
    /// An unset instance reads 1.25 here and 1.5 from gameSpeedMax; the two are independent
    /// properties, so keeping min below max is up to the caller.
    /// </summary>
    public float gameSpeedMin
    {
        get
        {
            if(_gameSpeedMin==0)
            {
                _gameSpeedMin = 1.25f;
            }
            return _gameSpeedMin;
        }
        set
        {
            if (value != _gameSpeedMin)
            {
                _gameSpeedMin = value;
            }
        }
    }

    public float gameSpeedMax
    {
        get
        {
            if (_gameSpeedMax == 0)
            {
                _gameSpeedMax = 1.5f;
            }
            return _gameSpeedMax;
        }
        set
        {
            if (value != _gameSpeedMax)
            {
                _gameSpeedMax = value;
            }
        }
    }

    /// <summary>
    /// An unset pair reads 0.05 and 0.25; a real 0 cannot be kept because the getter replaces it.
    /// </summary>
    public float gameAutoCorrectMin
    {
        get
        {
            if (_gameAutoCorrectMin == 0)
            {
                _gameAutoCorrectMin = 0.05f;
            }
            return _gameAutoCorrectMin;
        }
        set
        {
            if (value != _gameAutoCorrectMin)
            {
                _gameAutoCorrectMin = value;
            }
        }
    }

    public float gameAutoCorrectMax
    {
        get
        {
            if (_gameAutoCorrectMax == 0)
            {
                _gameAutoCorrectMax = 0.25f;
            }
            return _gameAutoCorrectMax;
        }
        set
        {
            if (value != _gameAutoCorrectMax)
            {
                _gameAutoCorrectMax = value;
            }
        }
    }

    /// <summary>
    /// An unset pair reads 150 and 300; only an exact 0.0 triggers the fallback, so 0.001 is
    /// returned as is.
    /// </summary>
    public float gameMinDeltaMin
    {
        get
        {
            if(_gameMinDeltaMin == 0)
            {
                _gameMinDeltaMin = 150;
            }
            return _gameMinDeltaMin;
        }
        set
        {
            if (value != _gameMinDeltaMin)
            {
                _gameMinDeltaMin = value;
            }
        }
    }

    public float gameMinDeltaMax
    {
        get
        {
            if (_gameMinDeltaMax == 0)
            {
                _gameMinDeltaMax = 300;
            }
            return _gameMinDeltaMax;
        }
        set
        {
            if (value != _gameMinDeltaMax)
            {
                _gameMinDeltaMax = value;
            }
        }
    }
    /// <summary>
    /// A null field lazily gets a three-element array; later reads return that same instance, so
    /// editing its elements changes this config.
    /// </summary>
    public float[] gameCheckPoints
    {
        get
        {
            if (_gameCheckPoints == null)
            {
                _gameCheckPoints = new float[3] { 0.3f, 0.6f, 1 };
            }
            return _gameCheckPoints;
        }
        // Assigning null makes the next get rebuild the default array.
        set
        {
            if (value != _gameCheckPoints)
            {
                _gameCheckPoints = value;
            }
        }

    }

    /// <summary>
    /// These fields start at zero or null, which is what makes each getter apply its default on
    /// first read.
    /// </summary>
    private float _gameSpeedMin;
    private float _gameSpeedMax;
    private float _gameAutoCorrectMin;
    private float _gameAutoCorrectMax;
    private float _gameMinDeltaMin;
    private float _gameMinDeltaMax;
    private float[] _gameCheckPoints;
    /// <summary>
    /// Plain field, so unlike the properties above it gets no default on read.
    /// </summary>
    public string abTesting = "";
    //Lives []
    public int liveMax = 15;
    public int liveBySeconds = 300; //Mỗi 5 phút nhận 1 mạng

    //Level Progression
    public byte[] gameLevelStages = new byte[] { 0, 1, 0, 2, 4, 2, 2, 2, 9, 12, 1, 2, 14, 14, 1, 2 };
    /// <summary>
    /// maxLevel,stageIndex,easingType
    /// </summary>
    public byte[] gameLevelDesigns = new byte[] { 1, 125, 2, 1, 3, 100, 2, 1, 5, 75, 2, 1, 7, 50, 2, 2, 9, 25, 2, 2 };
    /// <summary>
    /// trapRateMax,process,easingType
    /// </summary>
    public byte[] gameLevelProcess = new byte[] { 0, 1, 0, 2, 3, 4, 2, 2, 6, 16, 1, 2, 9, 20, 1, 2 };
}
