// The host's part: reads one till request JSON (from the file named as the first argument, else from standard
// input), hands it to PosProc.General and prints the result flag, msg and resObj.
using System;
using System.IO;
using BelmeTra.Proc;

string request = args.Length > 0 ? File.ReadAllText(args[0]) : Console.In.ReadToEnd();
bool flag = PosProc.General(request, out object resObj, out string msg);
Console.WriteLine("flag: " + flag);
Console.WriteLine("msg: " + msg);
Console.WriteLine("resObj: " + resObj);
