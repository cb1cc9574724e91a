// Stand-in for DOTween: the game's scripts only name its namespaces in using lines, and a
// namespace exists in an assembly only through a type in it.
namespace DG.Tweening {
	static class DOTween { }
}
