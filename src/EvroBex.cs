// Imported by CharacterMovebehaviour, ObjectiveManager, InteractableObject and AnimationHandler; nothing of the game lives in it.
namespace EvroBex
{
}
