/*
 * Delegate for events carrying a name together with its KeySequence.
 */
using System;

namespace RalraRia.KeyMapping
{
    public delegate void MappedKeysEvent(String name, KeySequence keySequence);
}
