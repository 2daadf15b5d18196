// Stand-in for MsgPack.Cli's SerializationContext: the context serializers are taken from.
namespace MsgPack.Serialization
{
    public class SerializationContext
    {
        public static SerializationContext Default { get; } = new SerializationContext();
    }
}
