using UnityEngine;

public static class InitPlayer
{
    /// <summary>
    /// Creates the saved role's player where its asset stands, has the camera follow it and loads
    /// the pet.
    /// </summary>
    public static void initPlayer()
    {
        GameObject prefab = (GameObject)Resources.Load("Role/" + GameRecordUtil.GetInt("RoleID"));
        GameObject player = (GameObject)Object.Instantiate(prefab);
        CameraControl.self.SetTarget(player);
        player.GetComponent<PlayerControl>().LoadPet();
    }
}
