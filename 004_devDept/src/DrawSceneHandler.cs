/// <summary>
/// Callback signature that receives the Eyeshot workspace's scene-drawing parameters and returns
/// nothing.
/// </summary>
internal delegate void DrawSceneHandler(devDept.Eyeshot.Workspace.DrawSceneParams data);
