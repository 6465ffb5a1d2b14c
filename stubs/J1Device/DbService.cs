// Stand-in for a J1 analyzer: the DB service rpcs that the program's J1 services call (operators, customers, fuels), answered from J1State.
using System.Linq;
using Google.Protobuf.WellKnownTypes;
using System.Threading.Tasks;
using Grpc.Core;
using mitevex.j1grpc;

namespace J1Device
{
	internal class DbService : DB.DBBase
	{
		private readonly J1State _state;

		public DbService(J1State state)
		{
			_state = state;
		}

		public override Task<Operatori> ListOperatore(OperatoreQuery request, ServerCallContext context)
		{
			lock (_state.Operators)
			{
				var ret = new Operatori();
				ret.Operatori_.AddRange(_state.Operators.Select(o => o.Clone()));
				return Task.FromResult(ret);
			}
		}

		public override Task<Operatore> CreateOperatore(Operatore request, ServerCallContext context)
		{
			lock (_state.Operators)
			{
				var o = request.Clone();
				o.OperatoreId = _state.Operators.Select(x => x.OperatoreId).DefaultIfEmpty(0U).Max() + 1;
				_state.Operators.Add(o);
				return Task.FromResult(o.Clone());
			}
		}

		public override Task<Operatore> UpdateOperatore(Operatore request, ServerCallContext context)
		{
			lock (_state.Operators)
			{
				var i = _state.Operators.FindIndex(x => x.OperatoreId == request.OperatoreId);
				if (i < 0) throw new RpcException(new Status(StatusCode.NotFound, "operatore"));
				_state.Operators[i] = request.Clone();
				return Task.FromResult(request);
			}
		}

		public override Task<Operatore> DeleteOperatore(Operatore request, ServerCallContext context)
		{
			lock (_state.Operators)
			{
				if (_state.Operators.RemoveAll(x => x.OperatoreId == request.OperatoreId) == 0) throw new RpcException(new Status(StatusCode.NotFound, "operatore"));
				return Task.FromResult(request);
			}
		}

		public override Task<FuelElements> FuelDataGet(Empty request, ServerCallContext context)
		{
			lock (_state.Fuels)
			{
				var ret = new FuelElements();
				ret.List.AddRange(_state.Fuels.Select(f => new FuelElement { Index = f.FuelId }));
				return Task.FromResult(ret);
			}
		}

		public override Task<Fuel> FuelGetRecord(FuelQuery request, ServerCallContext context)
		{
			lock (_state.Fuels)
			{
				var f = _state.Fuels.FirstOrDefault(x => x.FuelId == request.FuelId) ?? throw new RpcException(new Status(StatusCode.NotFound, "fuel"));
				return Task.FromResult(f.Clone());
			}
		}

		public override Task<Cliente> GetCliente(Cliente request, ServerCallContext context)
		{
			lock (_state.Clienti)
			{
				var c = _state.Clienti.FirstOrDefault(x => x.ClienteId == request.ClienteId) ?? throw new RpcException(new Status(StatusCode.NotFound, "cliente"));
				return Task.FromResult(c.Clone());
			}
		}

		public override Task<Clienti> ListCliente(ClienteQuery request, ServerCallContext context)
		{
			lock (_state.Clienti)
			{
				var ret = new Clienti();
				ret.Clienti_.AddRange(_state.Clienti.Select(c => c.Clone()));
				return Task.FromResult(ret);
			}
		}
	}
}
