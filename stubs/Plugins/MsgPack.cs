// Stand-in for MsgPack.Cli (placeholder until written).
namespace MsgPack
{
}
