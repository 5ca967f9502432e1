// Stand-in for BestHTTP's JSON namespace (BestHTTP.JSON): CGameManager.cs imports it and uses
// nothing from it, so it holds only the namespace's one class, with no members.
namespace BestHTTP.JSON
{
    public static class Json
    {
    }
}
