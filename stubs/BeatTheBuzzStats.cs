// Stand-in: the game's files import this namespace and use nothing from it.
namespace BeatTheBuzzStats { }
