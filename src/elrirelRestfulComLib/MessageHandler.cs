/*
 * Receives the error text that RestfulInterface raises when a server answers with an error status.
 */
namespace elrirelRestfulComLib
{
    public delegate void MessageHandler(object sender, string message);
}
