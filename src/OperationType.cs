/*
 * Names the six power or session operations a schedule can request.
 */
namespace AutoShutdown
{
    public enum OperationType
    {
        Shutdown,
        Hibernate,
        Logoff,
        Poweroff,
        Restart,
        Sleep
    }
}
