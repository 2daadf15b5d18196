using System.IO;

namespace QuavoTo
{
    /// <summary>
    /// 自身のパスにバイナリで保存・読込できるデータ
    /// </summary>
    public interface IBinaryIOItem
    {
        string Path { get; }

        void Read(BinaryReader reader);

        void Write(BinaryWriter writer);
    }
}
