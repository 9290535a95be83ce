// The host: builds the scene, then runs the actions read from stdin (see Session).
SceneBuilder.Build();
new Session().Run(System.Console.In);
