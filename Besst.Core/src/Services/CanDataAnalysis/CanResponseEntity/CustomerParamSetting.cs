/*
 * Holds customer assistance settings for nine assist levels: per-level assist current, start
 * acceleration and assist ratio. It also keeps the raw hex strings those values relate to, two
 * on/off flags, and a ratio upper limit and step. Every property is a plain get/set over its own
 * private field, with no validation or conversion. Nothing here links OriginHexCurrent or
 * OriginHexStartAccAndRatio to the per-level integers, so code that changes one side must update
 * the other itself.
 */
namespace Besst.Core.Services.CanDataAnalysis.CanResponseEntity
{
    /// <summary>
    /// A new instance has every level value at 0, both flags false and both origin strings null
    /// until they are assigned.
    /// </summary>
    public class CustomerParamSetting
    {
        /// <summary>原始助力等级1-9电流设定字符值</summary>
        private string originHexCurrent;
        /// <summary>原始助力等级1-9起助加速度及助力比设定字符值</summary>
        private string originHexStartAccAndRatio;
        /// <summary>助力反馈电流设置原始值</summary>
        public string OriginHexCurrent { get => originHexCurrent; set => originHexCurrent = value; }
        /// <summary>助力反馈电池起助加速度比例值</summary>
        public string OriginHexStartAccAndRatio { get => originHexStartAccAndRatio; set => originHexStartAccAndRatio = value; }
        
        /// <summary>
        /// These are nine separate fields rather than an array, so level n is always CurrentLevelN.
        /// Adding a level means adding both a field and a property, and each value stays 0 until
        /// set.
        /// </summary>
        private int currentLevel1;
        private int currentLevel2;
        private int currentLevel3;
        private int currentLevel4;
        private int currentLevel5;
        private int currentLevel6;
        private int currentLevel7;
        private int currentLevel8;
        private int currentLevel9;


        /// <summary>1档助力电流</summary>
        public int CurrentLevel1 { get => currentLevel1; set => currentLevel1 = value; }
        /// <summary>2档助力电流</summary>
        public int CurrentLevel2 { get => currentLevel2; set => currentLevel2 = value; }
        /// <summary>3档助力电流</summary>
        public int CurrentLevel3 { get => currentLevel3; set => currentLevel3 = value; }
        /// <summary>4档助力电流</summary>
        public int CurrentLevel4 { get => currentLevel4; set => currentLevel4 = value; }
        /// <summary>5档助力电流</summary>
        public int CurrentLevel5 { get => currentLevel5; set => currentLevel5 = value; }
        /// <summary>6档助力电流</summary>
        public int CurrentLevel6 { get => currentLevel6; set => currentLevel6 = value; }
        /// <summary>7档助力电流</summary>
        public int CurrentLevel7 { get => currentLevel7; set => currentLevel7 = value; }
        /// <summary>8档助力电流</summary>
        public int CurrentLevel8 { get => currentLevel8; set => currentLevel8 = value; }
        /// <summary>9档助力电流</summary>
        public int CurrentLevel9 { get => currentLevel9; set => currentLevel9 = value; }
        /// <summary>
        /// Start acceleration per level, stored as int with no range check, so any value, negatives
        /// included, is kept as given.
        /// </summary>
        private int startAcceleration1;
        private int startAcceleration2;
        private int startAcceleration3;
        private int startAcceleration4;
        private int startAcceleration5;
        private int startAcceleration6;
        private int startAcceleration7;
        private int startAcceleration8;
        private int startAcceleration9;

        /// <summary>1档起助加速度</summary>
        public int StartAcceleration1 { get => startAcceleration1; set => startAcceleration1 = value; }
        /// <summary>2档起助加速度</summary>
        public int StartAcceleration2 { get => startAcceleration2; set => startAcceleration2 = value; }
        /// <summary>3档起助加速度</summary>
        public int StartAcceleration3 { get => startAcceleration3; set => startAcceleration3 = value; }
        /// <summary>4档起助加速度</summary>
        public int StartAcceleration4 { get => startAcceleration4; set => startAcceleration4 = value; }
        /// <summary>5档起助加速度</summary>
        public int StartAcceleration5 { get => startAcceleration5; set => startAcceleration5 = value; }
        /// <summary>6档起助加速度</summary>
        public int StartAcceleration6 { get => startAcceleration6; set => startAcceleration6 = value; }
        /// <summary>7档起助加速度</summary>
        public int StartAcceleration7 { get => startAcceleration7; set => startAcceleration7 = value; }
        /// <summary>8档起助加速度</summary>
        public int StartAcceleration8 { get => startAcceleration8; set => startAcceleration8 = value; }
        /// <summary>9档起助加速度</summary>
        public int StartAcceleration9 { get => startAcceleration9; set => startAcceleration9 = value; }
        /// <summary>
        /// Assist ratio per level. Nothing here compares these with RatioUpperLimit, so a ratio
        /// above the limit is accepted.
        /// </summary>
        private int assistRatio1;
        private int assistRatio2;
        private int assistRatio3;
        private int assistRatio4;
        private int assistRatio5;
        private int assistRatio6;
        private int assistRatio7;
        private int assistRatio8;
        private int assistRatio9;
        /// <summary>1档助力比</summary>
        public int AssistRatio1 { get => assistRatio1; set => assistRatio1 = value; }
        /// <summary>2档助力比</summary>
        public int AssistRatio2 { get => assistRatio2; set => assistRatio2 = value; }
        /// <summary>3档助力比</summary>
        public int AssistRatio3 { get => assistRatio3; set => assistRatio3 = value; }
        /// <summary>4档助力比</summary>
        public int AssistRatio4 { get => assistRatio4; set => assistRatio4 = value; }
        /// <summary>5档助力比</summary>
        public int AssistRatio5 { get => assistRatio5; set => assistRatio5 = value; }
        /// <summary>6档助力比</summary>
        public int AssistRatio6 { get => assistRatio6; set => assistRatio6 = value; }
        /// <summary>7档助力比</summary>
        public int AssistRatio7 { get => assistRatio7; set => assistRatio7 = value; }
        /// <summary>8档助力比</summary>
        public int AssistRatio8 { get => assistRatio8; set => assistRatio8 = value; }
        /// <summary>9档助力比</summary>
        public int AssistRatio9 { get => assistRatio9; set => assistRatio9 = value; }

        //顾客参数-助力电流限制开关标志
        private bool stateCurrentLimit;
        /// <summary>顾客参数-助力电流限制开关标志</summary>
        public bool StateCurrentLimit { get => stateCurrentLimit; set => stateCurrentLimit = value; }
        //顾客参数-助力类型切换和助力比开关标志
        private bool stateStartAccAndRatio;
        /// <summary>顾客参数-助力类型切换和助力比开关标志</summary>
        public bool StateStartAccAndRatio { get => stateStartAccAndRatio; set => stateStartAccAndRatio = value; }
        //顾客参数助力比上限值
        private int ratioUpperLimit;
        /// <summary>
        /// Backing field for RatioStepUp. Like ratioUpperLimit it defaults to 0, and no rule here
        /// ties the step to the limit or to the per-level ratios.
        /// </summary>
        private int ratioStepUp;
        /// <summary>助力比上限值</summary>
        public int RatioUpperLimit { get => ratioUpperLimit; set => ratioUpperLimit = value; }
        /// <summary>助力比上升步长</summary>
        public int RatioStepUp { get => ratioStepUp; set => ratioStepUp = value; }


    }
}
