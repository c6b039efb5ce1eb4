/// <summary>
/// The current pet and the pets' levels, from the saved records.
/// </summary>
public static class Pet_Manager
{
    public static int GetCurPet()
    {
        return GameRecordUtil.GetInt("CurPet");
    }

    public static int GetPetLevel(int petId)
    {
        return GameRecordUtil.GetInt("PetLevel" + petId);
    }
}
