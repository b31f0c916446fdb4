// The game's resource namespace; DownloadObbManager imports it but uses none of its types.
namespace Res
{
}
