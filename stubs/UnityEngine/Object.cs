// Stand-in for UnityEngine (the host engine is not rebuilt here).
namespace UnityEngine { public class Object { } }
