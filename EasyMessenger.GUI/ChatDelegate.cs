/*
 * Declares the callback delegate types, which pass a Rectangle, a ChatForm or a string, or return
 * an ArrayList.
 */
using System.Collections;
using System.Drawing;

namespace EasyMessenger.GUI
{
    public delegate void copyToFatherTextBox(Rectangle r);

    public delegate void FormClosedHandler();

    public delegate void ChatFormClosingHandler(ChatForm chatForm);

    public delegate void DelegateLinkClicked(string url);

    /// <summary>
    /// The non-generic ArrayList makes callers cast each element themselves.
    /// </summary>
    public delegate ArrayList GetUserListHandler();

    public delegate void ShowFileDetailsHandler(string fileList);
}
