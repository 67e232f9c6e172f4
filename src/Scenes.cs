/// <summary>
/// Holds scene names as constants, with menu and flow screens first and playable levels after. Each
/// value must match its scene's name exactly, including case, and GARAGE_OLD's value contains a
/// space. A misspelled constant name fails to compile, but a wrong value is only caught when that
/// name is looked up. The groups are plain constants with no collection, so nothing here lists
/// them.
/// </summary>
public class Scenes
{
    public const string MAIN_MENU = "MainMenu";

    public const string LEVEL_SELECT_SCREEN = "LevelSelectScreen";

    public const string JOIN_SCREEN = "JoinScreen";
    public const string JOIN_ONLINE_GAME_SCREEN = "JoinOnlineGameScreen";
    public const string ONLINE_GAME_WAITING_ROOM = "OnlineGameWaitingRoom";
    public const string INSTRUCTIONS_SCREEN = "InstructionsScreen";
    public const string LUCKY_FISH_SCREEN = "LuckyFishScreen";
    public const string CATCH_OF_THE_DAY_SCREEN = "CatchOfTheDayScreen";
    public const string VICTORY_SCREEN = "VictoryScreen";

    public const string BLUE_LOUNGE = "BlueLounge";
    public const string ENTRANCE_HALL = "EntranceHall";
    public const string KITCHEN = "Kitchen";
    public const string YELLOW_LOUNGE = "YellowLounge";
    public const string GARAGE = "Garage";
    public const string GARAGE_OLD = "Garage OLD";
    public const string PLANT_ROOM = "PlantRoom";

    public const string ALLEYWAY = "Alleyway";
    public const string AQUARIUM = "Aquarium";
    public const string BACKYARD = "Backyard";
    public const string BAKERY = "Bakery";
    public const string BASEMENT = "Basement";
    public const string BASKETBALL = "Basketball";
    public const string BATHROOM = "Bathroom";
    public const string BUTCHERY = "Butchery";
    public const string CITY_STREET = "CityStreet";
    public const string CRACK_DEN = "CrackDen";
    public const string DIVIDED_LOUNGE = "DividedLounge";
    public const string FACTORY = "Factory";
    public const string GYM = "Gym";
    public const string KIDS_BEDROOM = "KidsBedroom";
    public const string PARK = "Park";
    public const string SEWERS = "Sewers";
    public const string SUBWAY = "Subway";
    public const string TRAIN_CARS = "TrainCars";
    public const string TRAIN_INTERIOR = "TrainInterior";
}
