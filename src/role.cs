// The namespace that MakeupTool, MakeupCleanTool and ScribbleCleanTool import; nothing in it is called.
namespace role
{
}
