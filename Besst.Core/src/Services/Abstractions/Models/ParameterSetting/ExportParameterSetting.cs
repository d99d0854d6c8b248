using Besst.Core.Services.CanResponse.CanDataStruct;
using System;

namespace Besst.Core.Services.Abstractions.Models.ParameterSetting
{
    /// <summary>
    /// 参数导出输出参数模型
    /// </summary>
    public class ExportParameterSetting
    {
        /// <summary>
        /// 车轮大小
        /// </summary>
        public ExportWheelSize SelectedWheelSize { get; set; }
        /// <summary>
        /// 轮胎周长
        /// </summary>
        public ExportCircumference SelectedCircumference { get; set; }
        /// <summary>
        /// 自定义参数1
        /// </summary>
        public ParamSetting1 ParamSetting1 { get; set; }

        /// <summary>
        /// 自定义参数2
        /// </summary>
        public ParamSetting2 ParamSetting2 { get; set; }
    }

    /// <summary>
    /// 导出轮大小
    /// </summary>
    public class ExportWheelSize
    {
        /// <summary>
        /// 序号
        /// </summary>
        public double Index { get; set; }

        /// <summary>
        /// 英寸
        /// </summary>
        public float Inch { get; set; }
    }

    /// <summary>
    /// 导出轮胎周长
    /// </summary>
    public class ExportCircumference
    {
        /// <summary>
        /// 名字
        /// </summary>
        public float Name { get; set; }
        /// <summary>
        /// 数值
        /// </summary>
        public float Value { get; set; }
    }
}
