/*
 * Callback signature for handlers that receive a single string.
 */
using System;

namespace AlraTo.Client
{
    public delegate void TestEventHandler(String test);
}
