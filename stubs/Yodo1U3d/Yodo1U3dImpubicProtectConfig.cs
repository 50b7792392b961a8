// Stand-in for the Yodo1 anti-addiction SDK's protect config (Valdedor.AntiAddiction, not this
// project's code): the three templates the game reads, with values that a test sets.
namespace Valdedor.AntiAddiction
{
    public class Yodo1U3dImpubicProtectConfig
    {
        public class PlaytimeTemplete
        {
            public int Playtime;
        }

        public class PlayhoursTemplete
        {
            public int TimeStart;
            public int TimeEnd;
        }

        public class PaymentTemplate
        {
            public int AmountMaxPer;
            public int AmountMaxTotal;
        }

        public PlaytimeTemplete playtime = new PlaytimeTemplete();
        public PlayhoursTemplete playhours = new PlayhoursTemplete();
        public PaymentTemplate payment = new PaymentTemplate();

        public PlaytimeTemplete GetPlaytimeTemplete()
        {
            return playtime;
        }

        public PlayhoursTemplete GetPlayhourstemplete()
        {
            return playhours;
        }

        public PaymentTemplate GetPaymentTemplate()
        {
            return payment;
        }
    }
}
