using Xunit;

// db guarda conexiones estáticas por hilo y una única transacción estática: las pruebas corren de a una.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
