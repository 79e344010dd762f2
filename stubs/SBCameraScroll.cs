// Stand-in for SBCameraScroll, the camera mod whose zoom the scope drives: a shared zoom factor that is
// applied to the camera's sprite containers, and the reset of the camera onto the player it follows.
namespace SBCameraScroll
{
    public static class RoomCameraMod
    {
        public static float camera_zoom = 1f;
        public static float smoothing_factor = 0.1f;

        public static void Apply_Camera_Zoom(RoomCamera rCam)
        {
            foreach (var container in rCam.containers.Values) container.scale = camera_zoom;
        }

        public static void Reset_Camera_Zoom(RoomCamera rCam)
        {
            foreach (var container in rCam.containers.Values)
            {
                container.x = rCam.sSize.x * (1f - container.scale) / 2f;
                container.y = rCam.sSize.y * (1f - container.scale) / 2f;
            }
        }

        public static void ResetCameraPosition(RoomCamera rCam) => rCam.pos = rCam.followCreature.mainBodyChunk.pos - rCam.sSize / 2f;
    }
}
