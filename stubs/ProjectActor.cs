// Stand-in for the game's ProjectActor namespace, which two of the mod's files import.
namespace ProjectActor { internal class ActorMarker { } }
