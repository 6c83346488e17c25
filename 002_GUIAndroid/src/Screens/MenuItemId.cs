/*
 * Identifiers for menu entries covering account, betting, live, cart, help and settings items. The
 * members take the default values 0 to 23 in declaration order, so reordering them changes their
 * numbers.
 */
namespace GUIAndroid.Screens
{
    public enum MenuItemId
    {
        AccountHistory,
        ApplicationExit,
        Authorization,
        Logout,
        LiveCart,
        Cart,
        Bets,
        Scores,
        LiveBets,
        LiveScores,
        LiveCalendar,
        AccountWithdrawals,
        AccountOperations,
        CurrentBets,
        CalculatedBets,
        AccountInfo,
        Toto,
        News,
        Settings,
        Help,
        Deposit,
        Withdraw,
        Helpdesk,
        Notifications
    }
}
