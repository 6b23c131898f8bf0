// Stand-in blob store: starts Azurite's blob service on 127.0.0.1:10000, in memory, and creates the
// container "dcudevelopment" that release to market uploads into.
const { spawn } = require("child_process");
const path = require("path");
const { BlobServiceClient } = require("@azure/storage-blob");

spawn(path.join(__dirname, "node_modules", ".bin", "azurite-blob"),
	["--blobHost", "127.0.0.1", "--inMemoryPersistence", "--skipApiVersionCheck", "--silent"], { stdio: "inherit" })
	.on("exit", code => process.exit(code));

const container = BlobServiceClient.fromConnectionString("UseDevelopmentStorage=true").getContainerClient("dcudevelopment");
(async function create() {
	try {
		await container.createIfNotExists();
		console.log("Blob store ready on 127.0.0.1:10000 with container dcudevelopment");
	} catch (e) {
		setTimeout(create, 500);
	}
})();
