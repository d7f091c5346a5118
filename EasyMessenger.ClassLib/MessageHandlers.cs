/*
 * Callback types for a delivered EMMessage and for a failed send with its exception.
 */
namespace EasyMessenger.ClassLib
{
    using System;

    public delegate void MessageHandler(EMMessage message);

    public delegate void MessageSentFailedHandler(Exception e, EMMessage message);
}
