// Imported by LevelEditorSaveLoad; nothing of the game lives in it.
namespace Manager_Classes
{
}
