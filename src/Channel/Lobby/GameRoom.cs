/*
 * Holds one game room's settings and state as public fields and turns them into a pipe-delimited
 * record of alternating keys and values. Many fields are written only when non-zero, non-negative
 * or not empty, so a default instance gives a short record. ToString also changes the object: a
 * zero world or topic id, or an empty level id, is replaced by -99.
 */
namespace Channel.Lobby
{
    public class GameRoom
    {
        public int gameRoomId;
        public string roomName;
        public int roomType;
        public bool passwordProtected;
        public int status;
        public bool dedServer;
        public int playerCount;
        public int maxPlayers;
        public string clientNames;
        public int gameLengthInMinutes;
        public int worldId;
        public string mission;
        public int topicId;
        public string levelId;
        public string internalAddress;
        public int port;
        public string gameName;
        public bool isComplete;
        public float completedLengthInSeconds;
        public string externalAddress;

        public GameRoom()
        {
        }

        public override string ToString()
        {
            string str = string.Empty;
            if (this.gameRoomId != 0)
            {
                str = str + $"GameServerId|{this.gameRoomId}|";
            }
            // A null string does not equal string.Empty, so a null roomName, clientNames, mission
            // or gameName still adds its key with an empty value, for example "RoomName||".
            if (this.roomName != string.Empty)
            {
                str = str + $"RoomName|{this.roomName}|";
            }
            // Zero counts as a present room type and status here; only negative values drop the
            // key.
            if (this.roomType >= 0)
            {
                str = str + $"RoomType|{this.roomType}|";
            }
            str = str + $"Password|{(this.passwordProtected ? 1 : 0)}|";
            if (this.status >= 0)
            {
                str = str + $"Status|{this.status}|";
            }
            str = str + $"DedServer|{(this.dedServer ? 1 : 0)}|";
            if (this.playerCount != 0)
            {
                str = str + $"PlayerCount|{this.playerCount}|";
            }
            if (this.maxPlayers != 0)
            {
                str = str + $"MaxPlayers|{this.maxPlayers}|";
            }
            if (this.clientNames != string.Empty)
            {
                str = str + $"ClientNames|{this.clientNames}|";
            }
            if (this.gameLengthInMinutes != 0)
            {
                str = str + $"GameLength|{this.gameLengthInMinutes}|";
            }
            // The -99 is written back into the field, so later calls and readers of worldId,
            // topicId and levelId see it in place of zero or empty.
            if (this.worldId == 0)
            {
                this.worldId = -99;
            }
            str = str + $"World|{this.worldId}|";
            if (this.mission != string.Empty)
            {
                str = str + $"Mission|{this.mission}|";
            }
            if (this.topicId == 0)
            {
                this.topicId = -99;
            }
            str = str + $"TopicId|{this.topicId}|";
            if (this.levelId == string.Empty)
            {
                this.levelId = "-99";
            }
            str = str + $"LevelId|{this.levelId}|";
            str = str + $"InternalAddress|{this.internalAddress}|";
            str = str + $"Port|{this.port}|";
            if (this.gameName != string.Empty)
            {
                str = str + $"GameName|{this.gameName}|";
            }
            // An incomplete room still writes the key with an empty value, "CompletedState||"; a
            // complete one writes "CompletedState|1|".
            string str2 = !this.isComplete ? string.Empty : "1";
            str = (str + "CompletedState|" + str2 + "|");
            if (this.completedLengthInSeconds != 0f)
            {
                // F0 rounds to whole seconds, so 90.6 is written as 91.
                str = str + $"CompletedLength|{this.completedLengthInSeconds:F0}|";
            }
            // The extra pipe closes the record, so every result ends in "||".
            return (str + "|");
        }
    }
}
