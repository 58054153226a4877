// Scene Converter: re-encrypts the library (nothing loads it; started by name).
using UnityEngine;

public static partial class Game
{
    static void BuildConverter()
    {
        Add<Converter>("Converter");
    }
}
