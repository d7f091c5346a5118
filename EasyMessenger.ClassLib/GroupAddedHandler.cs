/*
 * Callback type whose handlers get the sending User and a GroupInfo.
 */
namespace EasyMessenger.ClassLib
{
    public delegate void GroupAddedHandler(User from, GroupInfo groupInfo);
}
