/*
 * Two-value enum: Listening is 0 and Freeing is 1.
 */
namespace DazzleUI2.Demo.pages
{
    enum Status
    {
        Listening,Freeing
    }
}
