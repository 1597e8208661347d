// Imported by GameManager; nothing of the game lives in it.
namespace HiddenNamespace
{
}
