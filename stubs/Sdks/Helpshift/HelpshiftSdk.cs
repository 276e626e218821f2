// Stand-in for the Helpshift SDK (Helpshift.HelpshiftSdk, HelpshiftInboxMessage): only named as types by the game; nothing is called.
namespace Helpshift
{
    public class HelpshiftSdk
    {
    }

    public class HelpshiftInboxMessage
    {
    }
}
