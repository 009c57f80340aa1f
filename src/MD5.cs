/*
 * Returns the MD5 digest of a string's UTF-8 bytes as lowercase hex, with each byte padded to two
 * digits so 0x0A gives 0a. The provider type is written with its full namespace because the bare
 * name MD5 refers to this class.
 */
using UnityEngine;

using System;
using System.Security.Cryptography;
using System.Text;

public class MD5 : MonoBehaviour
{

    public static string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }


}
