// 自拍新脸各部分图片的保存路径
public class NewFacePath
{
    public string ear;
    public string eye;
    public string face;
    public string nose;
    public string faceIcon;
    public int typeIndex;
}
