namespace LCT.Utils.Models
{
    /// <summary>
    /// 接收卡位置（串口-发送卡-端口-接收卡）
    /// </summary>
    public class ScanBoardPositionNew
    {
        public string SelectedPortName { get; set; }//串口名
        /// <summary>
        /// Sent as byte, as is PortIndex; ScanBdIndex goes as ushort.
        /// </summary>
        public int SenderIndex { get; set; }//发送卡索引
        public int PortIndex { get; set; }//端口索引
        public int ScanBdIndex { get; set; }//接收卡索引
    }
}
