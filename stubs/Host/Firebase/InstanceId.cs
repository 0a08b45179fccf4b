// Stand-in for Google Firebase Instance ID: the device's instance id and messaging token, made once and kept in the
// state folder.
using System.IO;
using System.Threading.Tasks;
using Mivitor.Xampfire.Injections.Firebase;

namespace Obvodor.Host.Firebase
{
    public class InstanceId : IInstanceId
    {
        class State
        {
            public string Id;
            public string Token;
        }

        readonly State state;

        public InstanceId(string stateDir)
        {
            var file = Path.Combine(stateDir, "instance-id.json");
            state = StandIn.Load<State>(file);
            if (state.Id == null)
            {
                state.Id = StandIn.RandomId(22);
                state.Token = state.Id + ":APA91b" + StandIn.RandomId(134);
                StandIn.Save(file, state);
            }
        }

        public Task<string> Id() => Task.FromResult(state.Id);

        public Task<string> FcmToken() => Task.FromResult(state.Token);
    }
}
