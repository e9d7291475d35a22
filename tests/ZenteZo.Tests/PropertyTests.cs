/*
 * Tests the land, vehicle, room and time commands. Each test works at its own coordinates from
 * 1000 up, so the plots and vehicles of different tests sit apart. At moves a user there with the
 * start's move command, and the commands act on the plot or vehicles at the caller's position.
 * Claims, vehicles and titles are set up with the start's claim, vehicle and title lines. Results
 * are read directly from PropertyManager and WorldObjectManager through OwnerAt and VehiclesAt.
 * Tests that change the world clock save WorldTime.Seconds first and put it back in finally.
 */
using System.Linq;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Gameplay.Rooms;
using Eco.Shared.Math;
using Eco.Simulation.Time;
using Xunit;
using static ZenteZo.Tests.Server;

namespace ZenteZo.Tests
{
	/// <summary>Jobs 34-38: plots and deeds, bulk land, vehicles, rooms, time of day.</summary>
	public class PropertyTests
	{
		static User Admin => Login("prop_adm", admin: true);

		/// <summary>Puts the user at x, z (a spot of its own for each test).</summary>
		static User At(User user, int x, int z)
		{
			Run($"move {user.Name} {x} {z}");
			return user;
		}

		/// <summary>
		/// Yields null both for a spot with no plot and for a plot without an owner.
		/// </summary>
		static User OwnerAt(int x, int z) => PropertyManager.GetPlot(new Vector2i(x, z))?.Owner;

		/// <summary>
		/// Copies all world objects to an array before filtering, then keeps the physics objects
		/// whose integer x and z equal the spot.
		/// </summary>
		static PhysicsWorldObject[] VehiclesAt(int x, int z) =>
			WorldObjectManager.All.ToArray().OfType<PhysicsWorldObject>().Where(v => v.Position.XZi.Equals(new Vector2i(x, z))).ToArray();

		[Fact]
		public void ClaimShareChangeOwnerAndUnclaimThePlotUnderTheCaller()
		{
			var admin = At(Admin, 1000, 1000);
			var bob = Login("prop_bob");
			var cat = Login("prop_cat");
			// With an owner named, the plot under the caller goes to that owner.
			Say(admin, "/welbeto-ClaimPlot prop_bob", () => OwnerAt(1000, 1000) == bob);
			// The notice is awaited at cat, so the added member is shown to be told.
			Say(admin, "/welbeto-AddToDeed prop_cat", "You have been added to prop_bob's Deed", cat);
			// Membership is checked directly in the deed's alias set, not only through the reply.
			Assert.Contains(new Eco.Gameplay.Aliases.UserAlias(cat), PropertyManager.GetPlot(new Vector2i(1000, 1000)).Deed.AliasSet);
			Say(admin, "/welbeto-RemoveFromDeed prop_cat", "Player prop_cat has been removed from prop_bob's Deed");
			Say(admin, "/welbeto-ChangeDeedOwner prop_cat", "from prop_bob to new owner prop_cat");
			Assert.Equal(cat, OwnerAt(1000, 1000));
			Say(admin, "/welbeto-Unclaim", "Plot has been unclaimed.");
			Assert.Null(OwnerAt(1000, 1000));
		}

		[Theory]
		[InlineData("AddToDeed prop_bob")]
		[InlineData("RemoveFromDeed prop_bob")]
		[InlineData("ChangeDeedOwner prop_bob")]
		public void DeedCommandsOnAnUnclaimedSpotSayThereIsNoPlot(string command)
		{
			Login("prop_bob");
			// Nothing is claimed at 1010, so each deed command must refuse.
			Say(At(Admin, 1010, 1010), "/welbeto-" + command, "There is no claimed plot on your position.");
		}

		[Fact]
		public void WithoutANamedOwnerTheCallerGetsThePlotAndTheDeedAndIsNamed()
		{
			var admin = At(Admin, 1020, 1020);
			Login("prop_cat");
			// The start claims the spot where the named user stands, here the admin's own.
			Run("claim prop_adm");
			// With no name given, the caller is the target, and a second claim by the owner is
			// refused.
			Say(admin, "/welbeto-ClaimPlot", "Target already owns this plot!");
			Say(admin, "/welbeto-ChangeDeedOwner prop_cat", () => OwnerAt(1020, 1020)?.Name == "prop_cat");
			// With no name given, ownership returns to the caller.
			Say(admin, "/welbeto-ChangeDeedOwner", "from prop_cat to new owner prop_adm");
			Assert.Equal(admin, OwnerAt(1020, 1020));
			Say(admin, "/welbeto-ChangeDeedOwner prop_adm", "prop_adm already owns prop_adm's Deed");
		}

		[Fact]
		public void DeedMembersAreNotAddedTwiceNorRemovedWhenAbsent()
		{
			var admin = At(Admin, 1030, 1030);
			Login("prop_dan");
			Run("claim prop_adm");
			Say(admin, "/welbeto-RemoveFromDeed prop_dan", "Player prop_dan has no rights to this deed. Nothing to remove.");
			Say(admin, "/welbeto-AddToDeed prop_dan", "Player prop_dan has been added");
			Say(admin, "/welbeto-AddToDeed prop_dan", "Player prop_dan already exists on this deed. Nothing to add.");
		}

		[Fact]
		public void UnclaimAndTransferEveryPlotOfAPlayer()
		{
			var admin = Admin;
			var eve = Login("prop_eve");
			var fay = Login("prop_fay");
			// Claims three plots where eve stands. The last claim leaves her at 1050.
			foreach (int x in new[] { 1040, 1041, 1050 })
			{
				At(eve, x, 1040);
				Run("claim prop_eve");
			}
			// fay is a bystander and receives the count of 3 freed plots.
			Say(admin, "/welbeto-UnclaimPlayer prop_eve", "unclaimed <color=yellow>3</color> plot(s), belonging to prop_eve", fay);
			Assert.Null(OwnerAt(1041, 1040));
			Say(admin, "/welbeto-UnclaimPlayer prop_eve", "prop_eve does not own any plots that can be unclaimed.");

			// eve still stands at 1050, so this reclaims that single plot, which the transfer then
			// counts as 1.
			Run("claim prop_eve");
			Say(admin, "/welbeto-TransferAllClaims prop_eve, prop_fay", "transferred <color=yellow>1</color> plot(s), belonging originally to prop_eve to their new owner prop_fay");
			Assert.Equal(fay, OwnerAt(1050, 1040));
			Say(admin, "/welbeto-TransferAllClaims prop_eve, prop_fay", "prop_eve does not own any property that can be transfered.");
		}

		[Fact]
		public void UnclaimAbandonedFreesLandAndVehiclesOfInactivePlayersAndTitlesThem()
		{
			double clock = WorldTime.Seconds;
			var admin = Admin;
			var gus = At(Login("prop_gus"), 1060, 1060);
			Run("claim prop_gus");
			// Puts a vehicle owned by gus on his spot. hal claims the next plot and stays online,
			// so he must keep it.
			Run("vehicle prop_gus");
			At(Login("prop_hal"), 1061, 1060);
			Run("claim prop_hal");
			Run("title prop_Hermit");
			Run("logout prop_gus");
			try
			{
				// Moves the clock past the two-day period given below, so gus, now offline, counts
				// as inactive.
				Run("time 3");
				Say(admin, "/welbeto-UnclaimAbandoned 2, true, prop_Hermit", "Given title prop_Hermit to user prop_gus");
			}
			finally
			{
				WorldTime.Seconds = clock;
			}
			Assert.Null(OwnerAt(1060, 1060));
			// The vehicle stays where it was, but it no longer has an owner.
			Assert.Null(VehiclesAt(1060, 1060).Single().OwnerUser);
			Assert.Equal("prop_hal", OwnerAt(1061, 1060)?.Name);
		}

		[Theory]
		[InlineData("0.5", "Inactivity period must be one day or more.")]
		[InlineData("2, true", "You must indicate title to be assigned to users.")]
		public void UnclaimAbandonedRefusesShortPeriodsAndAMissingTitle(string arguments, string error)
		{
			Say(Admin, "/welbeto-UnclaimAbandoned " + arguments, error);
		}

		[Fact]
		public void ListClaimTransferAndUnclaimVehicles()
		{
			var admin = Admin;
			var ivy = At(Login("prop_ivy"), 1070, 1070);
			var jon = Login("prop_jon");
			// Two owned vehicles stand at 1070. At 1075 there is one owned vehicle and one made
			// with no owner, which the unowned list reports.
			Run("vehicle prop_ivy");
			Run("vehicle prop_ivy");
			At(ivy, 1075, 1075);
			Run("vehicle prop_ivy");
			Run("vehicle none prop_ivy");
			At(admin, 1070, 1070);

			string list = Say(admin, "/welbeto-VehiclesListPlayer prop_ivy", "prop_ivy owns the following vehicles");
			// Counts one located line per owned vehicle, 3 in all. The unowned one is left out.
			Assert.Equal(3, list.Split('\n').Count(l => l.Contains("located at")));
			Say(admin, "/welbeto-VehiclesListUnowned", "(1075, 50, 1075)");
			// Only ivy's vehicles at the caller's spot change owner, so the transfer afterwards
			// finds just the one left at 1075.
			Say(admin, "/welbeto-VehicleClaim prop_ivy, prop_jon", () => VehiclesAt(1070, 1070).All(v => v.OwnerUser == jon));
			Say(jon, "/welbeto-VehiclesList", "(1070, 50, 1070)");
			Say(admin, "/welbeto-VehiclesTransferAll prop_ivy, prop_jon", "Transferred ownership of <color=yellow>1</color> vehicles from prop_ivy to prop_jon");
			// Unclaiming frees jon's two vehicles at 1070, so the sweep after it affects only the
			// one he received at 1075.
			Say(admin, "/welbeto-VehicleUnclaim prop_jon", () => VehiclesAt(1070, 1070).All(v => v.OwnerUser == null));
			Say(admin, "/welbeto-UnclaimAllPlayerVehicles prop_jon", "Affected <color=yellow>1</color> vehicles belonging to prop_jon");
			// Both vehicles at 1075 end unowned: the transferred one and the one made without an
			// owner.
			Assert.True(VehiclesAt(1075, 1075).All(v => v.OwnerUser == null));
		}

		[Theory]
		[InlineData(true, "VehiclesTransferAll prop_kim, prop_adm")]
		[InlineData(true, "UnclaimAllPlayerVehicles prop_kim")]
		[InlineData(true, "VehiclesListPlayer prop_kim")]
		[InlineData(false, "VehiclesList")]
		public void WithoutVehiclesTheOwnerIsNamed(bool byAdmin, string command)
		{
			var kim = Login("prop_kim");
			// Whether an admin names kim or kim lists her own vehicles, the reply names her as the
			// owner with none.
			Say(byAdmin ? Admin : kim, "/welbeto-" + command, "Cannot find any vehicles belonging to user prop_kim");
		}

		[Fact]
		public void VehicleUnclaimTakesOnlyTheTargetsVehiclesNextToTheCaller()
		{
			var admin = Admin;
			var lea = At(Login("prop_lea"), 1080, 1080);
			Run("vehicle prop_lea");
			Login("prop_mo");
			// Places mo's vehicle where lea stands, so both players have a vehicle at 1080.
			Run("vehicle prop_mo prop_lea");
			At(lea, 1085, 1080);
			Run("vehicle prop_lea");
			At(admin, 1080, 1080);
			// Exactly one vehicle becomes unowned there. mo's stays his, and lea's vehicle at 1085
			// is untouched.
			Say(admin, "/welbeto-VehicleUnclaim prop_lea", () => VehiclesAt(1080, 1080).Count(v => v.OwnerUser == null) == 1);
			Assert.Equal("prop_mo", VehiclesAt(1080, 1080).Single(v => v.OwnerUser != null).OwnerUser.Name);
			Assert.Equal(lea, VehiclesAt(1085, 1080).Single().OwnerUser);
			At(admin, 1090, 1080);
			// No vehicle of lea's stands at 1090.
			Say(admin, "/welbeto-VehicleUnclaim prop_lea", "Cannot find any vehicles belonging to user prop_lea on this spot");
		}

		[Fact]
		public void RepairAllRoomsQueuesATestPerWorldObject()
		{
			int before = RoomData.QueuedTests;
			Say(Admin, "/welbeto-RepairAllRooms", "Damaged rooms have been repaired.");
			// Repairing adds at least one queued room test per world object, measured as the
			// growth of the counter.
			Assert.True(RoomData.QueuedTests - before >= WorldObjectManager.All.Count);
		}

		[Theory]
		[InlineData(23f, true)]
		[InlineData(23.5f, false)]
		[InlineData(-1f, false)]
		public void SetTimeTakesHoursFromZeroToTwentyThree(float hour, bool accepted)
		{
			double clock = WorldTime.Seconds;
			var admin = Admin;
			var nia = Login("prop_nia");
			// The invariant culture writes 23.5 with a point whatever the test machine's locale.
			string text = hour.ToString(System.Globalization.CultureInfo.InvariantCulture);
			try
			{
				if (accepted)
				{
					Say(admin, "/welbeto-SetTime " + text, $"prop_adm has set the world time to {hour} o'clock.", nia);
					// The time of day is the seconds modulo one day. For 23 o'clock that gives 23
					// * 3600 = 82800, compared to three decimal places.
					Assert.Equal(hour * 3600, WorldTime.Seconds % 86400, 3);
				}
				else
					Say(admin, "/welbeto-SetTime " + text, "Please select number between 0 and 23.");
			}
			finally
			{
				WorldTime.Seconds = clock;
			}
		}
	}
}
