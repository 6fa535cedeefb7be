// The start: the host's part of launching the app, then the command shell (commands: README.md, "Start the app").
AndroidStandIn.Device.Start(typeof(BranoNo.ActivityMain).Assembly);
AndroidStandIn.Device.Run(System.Console.In, System.Console.Out);
