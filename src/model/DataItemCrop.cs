namespace LiveVideoDownload.model
{
    // 录制画面的裁剪区域，随直播间一起保存
    public class DataItemCrop
    {
    }
}
