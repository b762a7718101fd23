/*
 * Serializable dialog entry holding message text and two flags, isFreezer and isUnique, both false
 * unless passed in.
 */
using UnityEngine;

[System.Serializable]
public class DialogMessage
{
    public string message;
    public bool isFreezer;
    public bool isUnique;

    public DialogMessage(string _message, bool _isFreezer = false, bool _isUnique = false)
    {
        message = _message;
        isFreezer = _isFreezer;
        isUnique = _isUnique;
    }
}
