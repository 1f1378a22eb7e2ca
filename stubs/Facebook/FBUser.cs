// Stand-in data for the Facebook Unity SDK: a user that the FB stand-in answers about (the local user or a friend).
public class FBUser
{
    public FBUser(string id, string firstName, string lastName, string gender)
    {
        Id = id;
        FirstName = firstName;
        LastName = lastName;
        Gender = gender;
    }

    public string Id { get; private set; }
    public string FirstName { get; private set; }
    public string LastName { get; private set; }
    public string Gender { get; private set; }
}
