/*
 * Builds a Fenster with a fixed handle, a zero parent handle and a title and prints them. It then
 * fills a list with two variablen name/value pairs and prints each one as Name = Wert.
 */
using System;
using System.Collections.Generic;
using Send_Keys;

namespace MacroToolExample
{
    class Program
    {
        static void Main(string[] args)
        {
            Fenster fenster = new Fenster();
            fenster.Handle = new IntPtr(0x1234);
            fenster.ParentHandle = IntPtr.Zero;
            fenster.Title = "Editor";
            // Concatenating an IntPtr calls its ToString, which writes the handle in decimal, so
            // 0x1234 prints as 4660.
            Console.WriteLine("Fenster: " + fenster.Title + " | Handle: " + fenster.Handle + " | ParentHandle: " + fenster.ParentHandle);

            List<variablen> liste = new List<variablen>();
            liste.Add(new variablen { Name = "Benutzer", Wert = "Administrator" });
            liste.Add(new variablen { Name = "Laufwerk", Wert = "E:" });
            foreach (variablen v in liste)
            {
                Console.WriteLine(v.Name + " = " + v.Wert);
            }
        }
    }
}
