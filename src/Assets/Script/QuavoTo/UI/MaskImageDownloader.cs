namespace QuavoTo
{
    // the RawImage under the mask shows the downloaded thumbnail
    public class MaskImageDownloader : RawImageDownloader
    {
    }
}
