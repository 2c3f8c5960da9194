System.Console.WriteLine("example");
